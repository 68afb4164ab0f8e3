namespace Albeno.Pos.Configurator.UI.Controls
{
    internal delegate void ConnectionSuccessDelegate(object sender, DatabaseInfo info);
}
