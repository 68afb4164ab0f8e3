/*
 * Holds three tables of user-interface and receipt texts: Serbian in Latin script, English, and
 * Macedonian in Cyrillic. One static property returns whichever table is currently selected. The
 * static constructor makes list4 the active table, so the Serbian texts are returned even if
 * Initialize is never called. Initialize switches the active table for the language ids 4, 1 and
 * 11 and leaves the selection alone for any other id. Entries correspond by position across the
 * tables, and a language is changed only by swapping which array reference is handed out. For
 * example, index 0 is the error caption in each table, and indices 6 and 7 are the yes and no
 * answers.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly. Every member is static,
    /// so instances carry no state, and the selected language is shared by all code in the process.
    /// </summary>
    class Strings
    {
        /// <summary>
        /// This is the active table, and it always refers to one of the three arrays below rather
        /// than to a copy. C# runs the static constructor before any static member is first used,
        /// and both the constructor and Initialize assign only initialised arrays. So List never
        /// returns null.
        /// </summary>
        static string[] list;

        /// <summary>
        /// These are the Serbian texts and the default table. Messages are found by index, so
        /// inserting or removing an entry in the middle shifts every later index. The tables stay
        /// aligned only if the same position is changed in each. The order runs from dialog
        /// captions and yes/no, through logon and fiscal printer errors, button labels, report
        /// names, payment and end-of-day messages, and receipt lines and customer card messages. It
        /// ends with time correction texts and report headings. Runs of spaces inside some
        /// receipt-line entries are part of the text and change the spacing of the returned string.
        /// </summary>
        static string[] list4 = {
                                    "Greška", "Poruka", "Obaveštenje", "Potvrda", "Prijava", "Autorizacija",
                                    "DA", "NE", "Molim sačekajte...", "Albeno Pos - ",
                                    "(c) 2005 Albeno. Sva prava zadržana.", "Identifikacija korisnika u toku",
                                    "Nepoznat korisnik", "Nedozvoljena vrednost preduzeća", "Nepoznata blagajna",
                                    "Korisnik nema dozvolu za rad", "Neuspešna registracija korisni?ke prijave",
                                    "Identifikacija neuspešna", "Onemogućen uspešan start",
                                    "Neodgovarajuća konfiguracija", "Greška u inicijalizaciji serijske komunikacije",
                                    "Inicijalizacija fiskalnog štampača u toku",
                                    "Razlika u poreskoj stopi artikla i fiskalnog štampača",
                                    "", "Neuspešno uklanjanje zaostalog dokumenta fiskalnog štampača",
                                    "Greška u komunikaciji sa fiskalnim štampačem",
                                    "Detektovan nefiskalizovan fiskalni štampač", "Fiskalni štampač nedostupan",
                                    "Detektovan neodgovarajući firmware fiskalnog štampača",
                                    "Detektovan neodgovarajući fiskalni štampač",
                                    "Detektovan nedostatak papira na fiskalnom štampaču",
                                    "Fiskalni štampač nije izvršio neophodnu komandu",
                                    "Neuspešno izvršenje akcije na fiskalnom štampaču", "Autorizacija korisnika u toku",
                                    "Autorizacija neuspešna", "Korisnik nema dozvolu izvršenja izabrane akcije",
                                    "Kraj", "Nazad", "Kreiraj", "Izaberi", "Storno",
                                    "Lista", "Ostalo", "Artikli", "Kaucije", "Cenovnik", "Fioka",
                                    "Naplata", "Međuzbir", "Gotovina", "Kolekcija", "Zadržan račun",
                                    "Pazar", "Izveštaji", "Storno račun",
                                    "Izaberite željeni izveštaj fiskalnog štampača", "Unesite neophodne podatke", "Presek stanja - X izveštaj",
                                    "Dnevni izveštaj - Z izveštaj", "Izveštaj prodanih artikala u toku dana",
                                    "Izveštaj programiranih artikala", "Diagnostički izveštaj", "Periodični izveštaj o prodaji",
                                    "Kreiranje izveštaja u toku...", "Neuspešno kreiranje izveštaja",
                                    "Kreiranje izveštaja?", "Pretraga artikala", "Pretraga kaucije",
                                    "Pretraga u toku", "Pretraga neuspešna",
                                    "Nije pronađena stavka koja zadovoljava uslov",
                                    "Postoji nezavršen račun", "Akcija nije dozvoljena",
                                    "Kraj rada korisnika?", "Prodaja artikla nije moguća",
                                    "Nepoznat artikal", "Neregularna cena artikla",
                                    "Neregularna poreska stopa artikla",
                                    "Neuspešna fiskalna priprema artikla", "Neregularan barkod artikla",
                                    "Neregularni podaci artikla", "Neregularna količina artikla",
                                    "Fiskalni štampač dozvoljava 250 stavki računa",
                                    "Neuspešan upis u bazu podataka",
                                    "Nedostatak otklonjen?",
                                    "Neuspešna priprema računa na fiskalnom štampaču",
                                    "Neuspešno štampanje računa na fiskalnom štampaču",
                                    "Uspešno kreiranje računa nije moguće", "Kreiranje računa?",
                                    "Plaćanje nije potrebno", "Gotovina", "Kreditna kartica", "Građanski ček", "Obriši",
                                    "Iznos plaćanja nije u dozvoljenim granicama", "Iznos kusura bezgotovinskih plaćanja veći od trenutno dozvoljenog",
                                    "Status", "Sinhronizacija artikala fiskalnog štampača",
                                    "Priprema za završetak dana u toku...",
                                    "Kraj dana uspesno zavrsen", "Kraj dana nije u potpunosti uspešan",
                                    "Kraj dana i kreiranje izveštaja?", "Kraj dana nije dozvoljen",
                                    "Postoje neodjavljene prijave korisnika", "Trenutna lista neodjavljenih prijava korisnika",
                                    "Kraj dana neuspešan", "Zatvaranje prijave korisnika nije u potpunosti uspešno",
                                    "Prenos podataka na server...", "Greška prilikom prenosa podataka na server",
                                    "Greška prilikom sinhronizacije artikala",
                                    "Predaja pazara i zatvaranje prijave korisnika",
                                    "Kolekcije", "Iznos kolekcije nije u dozvoljenim granicama",
                                    "Kolekcija uspesno povraćena u fiskalnom štampaču", "Kolekcija nije uspesno povraćena u fiskalnom štampaču",
                                    "LIST KAUCIJE", "      BLAGAJNA            SLOBODNA    ", "      BLAGAJNA         NIJE U FUNKCIJI ",
                                    "BROJ STAVKI    IZNOS", "STORNO    ", "     SVE STAVKE          STORNIRANE     ", "Neregularna vrednos artikla",
                                    "Podaci o artiklu", "Količinski popusti", "Povraćaj robe",
                                    "Podaci o računu nisu dostupni", "Račun ne sadrži stavke za vraćanje",
                                    "Povraćaj robe nije moguć", "Nedostatak gotovine u fiskalnom štampaču",
                                    "Reset", "Poništi", "Blagajna", "Račun", "Pretraga računa",
                                    "Depozit uspešno povraćen u fiskalnom štampaču", "Depozit nije uspešno povraćen u fiskalnom štampaču",
                                    "Datum početni", "Datum krajnji", "Neregularni parametri",
                                    "Limit stavki računa fiskalnog štampača", "Limit iznosa računa fiskalnog štampača",
                                    "Broj kupona koje je potrebno izdati kupcu", "Popust", "Popust na sve stavke računa",
                                    "Pretraga poslovnih partnera", "Broj dana valute", "Virman",
                                    "Priprema profakture", "Kreiranje virmana?",
                                    "Greška prilikom obrade na serveru", "Dokument na serveru ne postoji",
                                    "Dokument na serveru nije ispravno konfigurisan",
                                    "Neuspešno kreiranje dokumenta na serveru",
                                    "Konfiguracija ne podrzava operacije sa centralnim serverom", "Profaktura",
                                    "Kreiranje profakture?", "Pretraga profaktura na serveru...",
                                    "Lista profaktura",
                                    "Greška prilikom server-klijent pripreme profakture",
                                    "Potrošačka kartica", "Molim registrujte potrošačku karticu...",
                                    "Greška prilikom identifikacije potrošačke kartice", "Neregularni podaci kartice",
                                    "Greška prilikom provere potrošačke kartice", "Operativna greška",
                                    "Server za potrošačke kartice nije dostupan", "Provera potrošačke kartice u  toku...",
                                    "Vlasnik potrošačke kartice", "Korisnik potrošačke kartice", "Originalni iznos računa",
                                    "Iznos računa za plaćanje", "Iznos doplate",
                                    "Molim izvršite proveru potrošačke kartice...",
                                    "Izabrana stavka ne dozvoljava popust",
                                    "Greška prilikom procesiranja transakcije potrošačke kartice",
                                    "Transakcija izabranom karticom nije moguća...",
                                    "Transakcija premašuje periodični limit potrošnje",
                                    "Kartica nema dovoljno sredstava, a korisnik nema pravo doplate računa",
                                    "Procesiranje transakcije u toku...", "Nepoznata potrošačka kartica", "Period upotrebe potrošačke kartice istekao",
                                    "Potrošačka kartica trenutno je blokirana",
                                    "Transakcije potrošačke kartice odbijena na serveru",
                                    "Operativna greška prilikom obrade potrošačke kartice na serveru", "BROJ KUPONA:", "***********************************",
                                    "____________________________________", "IZVEŠTAJ TRANSAKCIJE", "<račun>", "<kartica>",
                                    "<doplata>", "<popust>", "<transakcija>", "POTVRDA TRANSAKCIJE",
                                    "Kreiranje računa bez plaćanja", "Povraćaj kaucije", "Besplatan promotivni račun!",
                                    "Tekući račun je, od strane promotivnog sistema, izabran kao besplatan. Račun se automatski štampa i zatvara kao besplatan promotivni račun.",
                                    "Potrošač ne plaća ovaj račun!",
                                    "BESPLATAN RAČUN", "Procesiranje promotivnog sistema", "Storno poslednje stavke",
                                    "PRENOS RAČUNA USPEŠAN", "Željena količina premašuje maksimalnu količinu!",
                                    "Potvrda količine?", "Profaktura sadrži količine koje nisu u skladu sa fiskalnim štampačem",
                                    "Korišćenje aplikacije zahteva validnu Albeno licencu", "Status", "Provera validnosti licence za korišćenje",
                                    "Show server besplatnog računa uredno obavešten.",
                                    "Greška prilikom obaveštavanja Show server-a besplatnog računa.",
                                    "Tokom kreiranja računa detektovana kritična situacija tanasakcije baze podataka!",
                                    "Da bi se izbegle nepredviđene posledice u podacima računa neophodan je restart vašeg računara.",
                                    "MOLIM NAPUSTITE KASU I ODMAH RESTARTUJTE VAŠ RAČUNAR!!!", "Vreme", "Postavi",
                                    "Vreme se pomera za jedan sat unazad [-1]", "Vreme se pomera za jedan sat unapred [+1]",
                                    "Postavljanje vremena?", "Izvršavanje ove operacije je moguće samo JEDNOM u toku kalendarske godine!",
                                    "Korekcija letnje/zimsko vreme", "Postavljanje vremena u toku...", "Funkcija nije dostupna!", "Fiskalni štampač nije spreman za rad!",
                                    "Fiskalni štampač signalizira neregularan datum ili vreme!", "Fiskalni štampač signalizira neregularan displej!",
                                    "Fiskalni štampač neregularno podešen!", "Baza podataka je nedostupna.", "Default instanca.", "SQLEXPRESS instanca.",
                                    "DNEVNI IZVEŠTAJ", "POREZ:", "TOTAL:", "PRESEK STANJA", "NEFISKALNI ISEČAK",
                                    "Nema evidentirane prodaje u zadatom periodu"
                                };

        static string[] list1 = {
                                    "Error", "Message", "Info", "Confirmation", "Logon", "Authorisation",
                                    "YES", "NO", "Please wait...", "Albeno Pos - ",
                                    "(c) 2005 Albeno. All rights reserved.", "User identification in process",
                                    "Unknown user", "Invalid Company parameter", "Invalid Till configuration",
                                    "User doesn’t have work permissions", "Invalid user logon registration",
                                    "Invalid identification", "Invalid successful start", "Invalid configuration",
                                    "Serial communication error", "Fiscal printer initialization in process",
                                    "There is a difference between item tax and fiscal printer tax",
                                    "", "Invalid document removal", "Fiscal printer communication Error",
                                    "Unfiscalised fiscal printer detected", "Fiscal printer not available",
                                    "Invalid fiscal printer firmware detected", "Invalid Fiscal printer detected",
                                    "Fiscal printer paper missing", "Fiscal printer didn’t perform required command",
                                    "invalid Fiscal printer action", "User authorisation in progress",
                                    "Invalid authorisation", "User has no permition for selected action",
                                    "End", "Back", "Create", "Choose", "Void",
                                    "List", "Other", "Items", "Kaucije", "Price list", "Cash drawer",
                                    "Charge", "Subtotal", "Cash", "Collection", "Held receipt", "Revenue",
                                    "Reports", "Void receipt",
                                    "Select required report", "Enter required parapeters", "X-report",
                                    "Daily Z-report", "Daily item sales report",
                                    "Programmed Items report", "Diagnostic report", "Periodical sales report",
                                    "Generating report in progress...", "Generating report error",
                                    "Generating report?", "Item search", "Kaucija search",
                                    "Searching...", "Searching failed", "There is no Item that has met the search criteria",
                                    "Unfinisehed receipt detected", "Action not allowed",
                                    "End of session?", "Item sales not possible",
                                    "Invalid Item", "Irregular Item price",
                                    "Irregular item tax rate",
                                    "Invalid printer sales preparation", "Invalid Item Barcode",
                                    "Invalid Item data", "Invalid item Quantity", "Fiscal printer is limited to 250 items per receipt",
                                    "Invalid data base entry", "Flaw removed?",
                                    "Invalid fiscal printer preparation",
                                    "Invalid receipt printing", "Invalid receipt creation not possible", "Create receipt?",
                                    "Payment not necessary", "Cash", "Credit card", "Cheque", "Delete",
                                    "Payment ammount is not within defined range", "Change amound of non-cash payments is greater then alolowed",
                                    "Status", "Item fiscal printer synchronisation",
                                    "End of day procedure in progress...",
                                    "End of day procedure succesfuly completed", "End of day procedure is not completed",
                                    "End of day and print report?", "End of day procedure not allowed", "There are opened shift activations",
                                    "List of opened shift activations",
                                    "Invalid end of day procedure", "Closing shift activation incomplete",
                                    "Data transfer on server in progress...", "Error during data transfer to server",
                                    "Synchronisation Items error", "Cashing out and closing shift activation",
                                    "Collections", "Collection ammount not in defined range",
                                    "Collection succesfully returned", "Collecion is not succesfully returned",
                                    "DEPOSIT LIST", "    CASH REGISTER           FREE        ", "    CASH REGISTER      NOT IN FUNCTION  ",
                                    "ITEMS NUMBER   AMOUNT", "VOID    ", "     ALL ITEMS      |       VOIDED       ", "Irregurar item value",
                                    "Item data", "Quantity discount", "Return of goods",
                                    "Receipt data not available", "Selected receipt doesn’t contain items for voiding",
                                    "Return of goods not possible", "Isufficient cash in fiscal printer",
                                    "Reset", "Cancel", "Cash register", "Receipt",
                                    "Receipt search", "Deposit succesfully stored in fiscal printer", "Deposit is not succesfully stored in fiscal printer",
                                    "Date from", "Date to", "Invalid parameters",
                                    "Fiscal printer Item number per receipt limit ", "Fiscal printer receipt value limit",
                                    "Number of coupons for custommer", "Discount", "All items discount",
                                    "Bussines partners search", "Payment days", "Invoice",
                                    "Proforma invoice in process", "Create Invoice?",
                                    "Server transaction process Error", "Document doesn’t exist on server",
                                    "document on server is not configured properly", "Invalid document creation on server",
                                    "Configuration doesn’t support sentral server actions", "Proforma invoice",
                                    "Create proforma invoice?", "Proforma invoice server search...", "Proforma invoice list",
                                    "Client - server proforma invoice preparation Error", "Customer card", "Register customer card, please...",
                                    "Customer card Identification Error", "Invalid card data", "Customer card authorisation error",
                                    "Operational error", "Customer card server not available",
                                    "Customer card validation in process...", "Customer card owner", "Customer card user", "Original receipt ammount",
                                    "Receipt ammount", "Ammount to be payed", "Check customer card validation please...",
                                    "Discount on selected item not allowed", "Customer card processing error",
                                    "Transaction with selected card not possible...", "Transaction exceeds perodical sales limit",
                                    "Issuficient ammount on Card, user has no permissions for additional payments",
                                    "Transacion in process...", "Invalid customer card", "Customer card expired",
                                    "Customer card currently blocked ",
                                    "Customer card transacion refused by server",
                                    "Customer card transacion process operational error", "NUMBER OF COUPONS:",
                                    "***********************************", "____________________________________",
                                    "TRANSACTION REPORT", "<receipt>", "<card>", "<additionalPayment>",
                                    "<discount>", "<transaction>", "TRANSACTION CONFIRMATION",
                                    "Create receipt without payments", "Return of deposit", "Free of charge promotional receipt!",
                                    "Current receipt is chosen from promotional system as free of charge. Receipt is printed automaticaly and it closes as free promotional receipt.",
                                    "Custommer doesn’t pay this receipt!", "FREE OF CHARGE RECEIPT",
                                    "Promotional system processing", "Last item void",
                                    "RECEIPT TRANSFER SUCCEDED", "Required quantity exceeds maximal quantity!",
                                    "Confirm quantity?", "Proforma Invoice contains quantities that are incompatible with fiscal printer",
                                    "Aplication requires valid Albeno licence",
                                    "Status", "Application licence validation in progress",
                                    "Show server of Free Receipt successfully informed.",
                                    "Error during communication with Show server of Free receipt.",
                                    "Critical situation detected during creating a receipt in database!",
                                    "Please restart your computer to avoid unexpected situations.",
                                    "PLEASE EXIT APPLICATION AT ONCE AND RESTART YOUR COMPUTER!!!", "Time", "Set",
                                    "Time is moving one hour back [-1]", "Time is moving one hour forward [+1]",
                                    "Setting time?", "Performing this operation is possible only ONCE during the calendar year!",
                                    "Correction Summer/Winter time", "Setting time in progress...", "Function not available!", "Fiscal printer not ready!",
                                    "Fiscal printer signals irregular date or time!", "Fiscal printer signals irregular display!",
                                    "Irregular setup of Fiscal printer!", "Data base not available.",
                                    "Default instance.", "SQLEXPRESS instance.", "DAILY REPORT", "TAX:",
                                    "TOTAL:", "X REPORT", "NONFISCAL RECEIPT", "No sales in selected period"
                                };

        /// <summary>
        /// These are the Macedonian texts in Cyrillic script, selected only by language id 11. The
        /// table follows the same positional layout, with captions first, and yes and no at indices
        /// 6 and 7 as "ДА" and "НЕ". The placeholder-style entries in angle brackets sit at the
        /// same place in the sequence as in the other tables, just after the transaction report
        /// heading.
        /// </summary>
        static string[] list_MK = {
                                      "Грешка", "Порака", "Известување", "Потврда", "Најави", "Овластување",
                                      "ДА", "НЕ", "Ве молиме почекајте ...", "Galtavio Пос",
                                      "(в) 2005-2010 Galtavio Сите права се задржани.", "Идентификација на корисниците во тек",
                                      "Непознат корисник", "Неовластена вредност на претпријатието", "Непознат кеси",
                                      "Корисникот нема дозвола за работа", "Неуспешна регистрација на регистрација на корисник",
                                      "Идентификацијата е неуспешна", "Успешно почетна инвалидност", "Несоодветна конфигурација",
                                      "Грешка при иницирање на сериска комуникација", "Во тек е иницијализација на фискален печатач ...",
                                      "Разликата во даночната стапка на ставката и фискалниот печатач",
                                      "", "Неуспешно отстранување на замрзнатиот документ за печатење",
                                      "Грешка при комуницирање со фискален печатач",
                                      "Откриен недовршен фискален принтер", "Фискалниот печатач недостапен",
                                      "Откриен несоодветен фискален принтер на фирмверот",
                                      "Откриен несоодветен фискален печатач",
                                      "Откриен недостаток на хартија на фискален печатач \nМоли одговори на писмото пред одговор",
                                      "Фискалниот печатач не ја изврши потребната команда",
                                      "Неуспешно извршување на дејствие на фискален печатач", "Авторирањето на корисникот е во тек",
                                      "Неуспешно автентикација", "Корисникот нема дозвола да ја изврши избраната кампања",
                                      "Крај", "Назад", "Креирај", "Избери", "Сторно",
                                      "Листа", "Друго", "Членовите", "Депозити", "Ценовник", "Фиока",
                                      "Платежна", "Меџубир", "Пари", "Колекција", "Задржана сметка", "Пазар",
                                      "Извештаи", "Фактура сметка",
                                      "Изберете го саканиот фискален принтер", "Внесете ги потребните податоци",
                                      "Резиме на секциите - извештај за X", "Дневен извештај - Извештај",
                                      "Извештаи за стоки продадени во текот на денот",
                                      "Програмирани извештаи", "Дијагностички извештај", "Периодичен извештај за продажба",
                                      "Креирање извештаи во тек ...", "Не успеав да создадам отчет",
                                      "Креирање на извештаи?", "Пребарај статии", "Барање за пребарување",
                                      "Пребарување во тек", "Неуспешно пребарување",
                                      "Не е пронајден пронајден предмет",
                                      "Постои нецелосна сметка", "Не е дозволено дејство",
                                      "Крај на работата на корисникот?", "Продажба на ставка не е можно",
                                      "Непозната статија", "Нерегулирана цена на предметот",
                                      "Неправилна даночна стапка на стварта",
                                      "Неуспешна фискална подготовка на предметот", "Нередовна статија за баркод",
                                      "Неправилни податоци за производот", "Нерегуларно количество на статијата",
                                      "Фискалниот печатач овозможува 250 записи за сметки",
                                      "Неуспешно внесување во базата на податоци", "Дефектот е фиксен?",
                                      "Неуспешна подготовка на сметка на фискален печатач",
                                      "Не успеа да испечати фактура на фискален печатач", "Успешно создавање на сметка не е можно", "Создавање профил?",
                                      "Не е потребно плаќање", "Пари", "Кредитна картичка", "Граѓанска проверка", "Избриши",
                                      "Износот на плаќањето не е во дозволените граници",
                                      "Износот на безготовинските парични исплати повисоки од моментално дозволените",
                                      "Статус", "Синхронизација на прилози за фискален принтер",
                                      "Подготовки за крајот на денот во тек ...",
                                      "Успешно завршено крајот на денот", "Крајот на денот не е целосно успешен",
                                      "Крај на денот и создавање на извештај?", "Крај на денот не е дозволено",
                                      "Постојат непријавени кориснички барања",
                                      "Тековна листа на непријавени кориснички најави",
                                      "Крај на денот е неуспешен", "Зголеменото известување на корисникот не е целосно успешно",
                                      "Пренесете податоци на сервер ...", "Грешка при пренос на податоци на серверот",
                                      "Грешка при синхронизирање на објекти", "Поднесување на пазари и затворање на регистрација на корисници",
                                      "Колекции", "Износот на колекцијата не е во дозволените граници",
                                      "Колекцијата успешно се врати во фискалниот печатач", "Колекцијата не беше успешно отплатена во фискален принтер",
                                      "ВНИМАНИЕ ЛИСТА", "РАЗНО БЕСПЛАТНО", "ПАРИ НЕ ВО ФУНКЦИЈА",
                                      "БРОЈ НА УСЛОВИ ИЗВЕШТАИ", "СТОРНО", "СИТЕ СТОРОНИ", "Неправилна вредност на статијата",
                                      "Податоци за производот", "Волуменски попусти", "Враќање на стоки",
                                      "Информации за сметката не се достапни", "Фактурата не содржи елементи за враќање",
                                      "Враќање на стоки не е можно", "Недостаток на готовина во фискален печатач",
                                      "Ресетирај", "Врати", "Касиерка", "Сметка", "Пребарување на сметката",
                                      "Депозитот успешно се отплаќа во фискален печатач", "Депозитот не е успешно отплатен во фискален печатач",
                                      "Датум на почеток", "Крајниот датум", "Нерегулациони параметри",
                                      "Гранични ставки на сметката на фискалниот печатач", "Ограничување на износот на сметката на фискалниот печатач",
                                      "Бројот на ваучери кои треба да се издадат на купувачот", "Попуст", "Попуст на сите ставки на сметката",
                                      "Пребарај за деловни партнери", "Денови на валута", "Вирман",
                                      "Подготовка на фактура", "Креирање на вируси?",
                                      "Грешка при процесирањето на серверот", "Документ на серверот не постои",
                                      "Документот на серверот не е правилно конфигуриран",
                                      "Не успеав да креирам документ на серверот",
                                      "Конфигурацијата не ги поддржува операциите на централниот сервер", "Profacture",
                                      "Креирање на профит?", "Барајте профит на сервер ...", "Профитна листа",
                                      "Грешка при подготовката на профилот на серверот-клиент",
                                      "Потрошувачка карта", "Ве молиме да регистрирате потрошувачка картичка ...",
                                      "Грешка при идентификување на потрошувачка картичка",
                                      "Неправилни податоци за картичка", "Грешка при проверка на потрошувачката картичка",
                                      "Оперативна грешка", "Серверот за потрошувачки картички не е достапен",
                                      "Проверка на картичката во тек ...", "Корисникот на картичката за корисници", "Корисник картичка корисник",
                                      "Износот на оригиналната сметка", "Износот на фактурата за плаќање", "Износ на доплата",
                                      "Ве молиме проверете ја картичката на потрошувачот ...",
                                      "Избраниот елемент не дозволува попуст", "Грешка при процесирањето на трансакциската картичка",
                                      "Трансакцијата со избраната картичка не е можна ...",
                                      "Трансакцијата го надминува периодичното ограничување на потрошувачката",
                                      "Картичката нема доволно средства, а корисникот нема право на дополнителна исплата",
                                      "Обработка на трансакција во тек ...", "Непознат потрошувачка картичка",
                                      "Период на истекување на картичката на потрошувачот",
                                      "Потрошувачката картичка е моментално блокирана",
                                      "Трансакциите за трансакции со картички со картички одбиени на сервер",
                                      "Оперативна грешка при процесирање на потрошувачка картичка на сервер", "БРОЈ НА КУПОНА:",
                                      "***********************************", "____________________________________",
                                      "ИЗВЕШТАЈ ЗА ТРАНСАКЦИИ", "<Сметка>", "<Картичка>", "<Дополнување>",
                                      "<Попуст>", "<Трансакција>", "ПОТВРДА НА ТРАНСАКЦИИ",
                                      "Креирање на сметка без плаќање", "Кауција за враќање", "Бесплатна промотивна сметка!",
                                      "Тековната сметка е избрана од промотивниот систем како бесплатен. Сметката автоматски се печати и се затвора како бесплатна промотивна сметка.",
                                      "Потрошувачот не ја плаќа оваа сметка!", "БЕСПЛАТЕН СМЕТ",
                                      "Обработка на промотивниот систем", "Виновни последни предмети",
                                      "УСОГЛАСЕН ТРАНСФЕР", "Посакуваната количина го надминува максималниот износ!",
                                      "Потврдете ја количината?", "Добивката содржи износи што не се компатибилни со фискален печатач",
                                      "Користењето на апликација бара важечка дозвола за Pelrovel",
                                      "Статус", "Потврдување на лиценцата за користење",
                                      "Прикажи го серверот на бесплатната сметка правилно информиран",
                                      "Грешка при прикажувањето на Show сметка на бесплатна сметка.",
                                      "Кога креираш сметка, детектирана критична состојба на танасакција на базата на податоци!",
                                      "За да избегнете непредвидени последици во информациите за вашата сметка, треба да го рестартирате компјутерот.",
                                      "ВЕ МОЛИМЕ ДА ГО ЗАВРШИТЕ КАСЕТАТА И ВНИМАЈТЕ ВАШ КОМПЈУТЕР ЗАПОМНЕТЕ !!!",
                                      "Време", "Постави",
                                      "ВРЕМЕ НА ВРЕМЕ НА ВРЕМЕТО - Времето се движи за еден час [-1]",
                                      "ЛЕТОТ СМЕТКОВНИ СМЕТКИ - Времето се движи за еден час напред [+1]",
                                      "Поставување време?",
                                      "Извршувањето на оваа операција е можно само во текот на календарската година!",
                                      "Корекција летно / зимско време", "Поставување на времето во тек ...",
                                      "Функцијата не е достапна!", "Фискалниот печатач не е подготвен да работи!",
                                      "Фискален печатач сигнализира неправилен датум или време!",
                                      "Фискалниот печатач сигнализира неправилен екран!",
                                      "Фискалниот печатач е неправилно поставен!", "Базата на податоци не е достапна.",
                                      "Предефинирана поставка", "поставка", "ДНЕВЕН ИЗВЕШТАЈ", "ДАНОК:",
                                      "ВКУПНО:", "ТЕКОВНА СОСТОЈБА", "НЕ-ФИСКАЛНА ЛИСТА",
                                      "Нема снимени продажби во даден период"
                                  };

        /// <summary>
        /// C# runs all static field initializers of this class, in textual order, before this body
        /// executes. So list4, list1 and list_MK are already filled when the selection is made. The
        /// constructor runs once per application domain, before the first read of List or the first
        /// call to Initialize.
        /// </summary>
        static Strings()
        {
            // Choosing list4 here gives the class a usable default. Without this assignment, List
            // would return null until Initialize received 4, 1 or 11, and an unrecognised id would
            // leave it null.
            list = list4;
        }

        /// <summary>
        /// This is a read-only property, and the getter returns the array object itself. An element
        /// assigned through List therefore changes that text for every later reader of the same
        /// table, until Initialize selects another array. A caller that stores the returned
        /// reference keeps the language that was active at that moment, because a later Initialize
        /// only repoints the field.
        /// </summary>
        public static string[] List
        {
            // No copy or bounds handling happens here. An index outside the array length raises
            // IndexOutOfRangeException at the caller's indexing expression, not inside this
            // property.
            get { return list; }
        }

        /// <summary>
        /// This method selects the active table by numeric id and can be called any number of
        /// times, each call only reassigning the reference. As a worked example, Initialize(1)
        /// makes List[0] return "Error". A following Initialize(11) makes it return "Грешка". A
        /// call with 2 after that matches no case, so List[0] stays "Грешка".
        /// </summary>
        public static void Initialize(int languageId)
        {
            // The switch has no default section. An id other than 4, 1 or 11, including zero or a
            // negative value, keeps whichever table was selected last. It does not fall back to
            // list4.
            switch (languageId)
            {
                // Id 4 selects list4. This is the only way to return to the default table after
                // another language has been chosen, since the static constructor does not run
                // again.
                case 4:
                    list = list4;
                    // C# does not allow control to fall through from one non-empty case section to
                    // the next, so each assignment ends with break.
                    break;
                // Id 1 selects the English table list1.
                case 1:
                    list = list1;
                    break;
                // Id 11 selects the Cyrillic table list_MK. It is never chosen by default, only
                // through this case.
                case 11:
                    list = list_MK;
                    break;
            }
        }
    }
}
