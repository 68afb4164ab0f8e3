namespace Albeno.Pos.Configurator.UI.Forms
{
    /// <summary>
    /// The local SQL Server's default instance or its SQL Express instance.
    /// </summary>
    internal enum DatabaseConnectionType
    {
        Local,
        Express
    }
}
