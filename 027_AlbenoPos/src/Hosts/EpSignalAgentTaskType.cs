/*
 * Task kinds numbered 1 to 14. The first twelve members carry sp_-prefixed names that are kept
 * exactly as written, and the last two have plain names. Zero names no member, so an unset value
 * matches no task.
 */
namespace Albeno.Pos.Hosts;


    internal enum EpSignalAgentTaskType
    {
        sp_posVirmanKrajZaglavljeStavke = 1,
        sp_posProfakturaZaglavljeStavkeLogAkcija = 2,
        sp_posProfakturaFizLiceZaglavljeStavkeLogAkcija = 3,
        sp_posProfakturaKraj = 4,
        sp_PosAdministrativnaZabranaKraj = 5,
        sp_PosProfakturaFizLiceKraj = 6,
        sp_PosDokumentStampaFiskalKraj = 7,
        sp_PosDokumentImportKraj = 8,
        sp_posAdministrativnaZabranaZaglavljeProfakturaFizLiceStavka = 9,
        sp_wposInsertDokumentMpUVp_StavkaMpUVp = 10,
        sp_PosInsertDokumentZaExportProfakturaStavka = 11,
        sp_InsertZaglavljeDokumentRazduzenjeAmbasadeStavke = 12,
        FiskalizujAvans = 13,
        IskoristiAvans = 14,
    }
