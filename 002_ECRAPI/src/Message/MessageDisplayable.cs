namespace ECR_API.Message
{
    /// <summary>
    /// A message that carries text for the terminal's or the register's display.
    /// </summary>
    public interface MessageDisplayable
    {
        string DisplayMessage { get; set; }
    }
}
