namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Embassy Setup values as stored in parameter database table.
    /// </summary>
    enum EmbassySetupType
    {
        None = 0,
        ModelMne = 1,
        ModelRs = 2,
    }
}
