namespace ECR_API
{
    /// <summary>
    /// One unit of work run by TaskExecutor on its worker thread.
    /// </summary>
    internal interface Task
    {
        void Run();
    }
}
