/*
 * Holds the point-of-sale program's user-interface text as three parallel string tables and hands
 * out whichever one is active. The static constructor builds all three tables once and then makes
 * the Serbian table current. Initialize later switches the active table by a numeric language id,
 * and List returns it. Callers read a message by its position in the array, so one index has to
 * mean the same message in every table. The active choice sits in one private static field that
 * only the constructor and Initialize ever assign.
 */
namespace Albeno.Pos.UI
{
    /// <summary>
    /// Every member is static and none is per instance, so code uses the type name directly. For
    /// example, Strings.List[1] reads the second entry of whichever table is active. Nothing in the
    /// class depends on an object being created.
    /// </summary>
    class Strings
    {
        #region Constructors

        /// <summary>
        /// C# runs this constructor once, before the first read of List or the first call to
        /// Initialize, so the tables exist before any lookup. It fills the three readonly fields,
        /// which can be assigned only here. It sets the active table last, after every array is
        /// complete, so no caller can see a half-built choice. Two elements are computed here
        /// rather than written as literals. The "For claim:" entry is upper-cased with the culture
        /// current when the constructor runs, and one entry ends with the platform newline. Both
        /// results are then fixed for the life of the process.
        /// </summary>
        static Strings()
        {
            // This is the table Initialize selects for the English language id. A lookup uses the
            // element's position in this initializer, counting every element, including empty
            // strings and those with no trailing number. The trailing numbers are annotations only
            // and take no part in indexing. For example, position 6 holds "Yes" and position 7
            // holds "No". Entries hold {0}-style composite format items or %1-style markers. The
            // code that reads the string fills these in, so a translation must keep the same
            // markers in the same form.
            list1 = new[] 
			{ 
				"Error", //0
				"Message", //1
				"Info", //2
				"Confirmation", //3 
				"Logon", //4
				"Authorisation", //5
				"Yes", //6
				"No", //7 
				"Please wait...", //8 
				"Albeno Pos - ", //9
				"(c) 2005-2010 Albeno. All rights reserved.", //10 
				"User identification in process", //11
				"Unknown user", //12
				"Invalid Company data value", //13 
				"Unknown cash register", //14
				"User has now working permission", //15
				"User registration failed", //16 
				"Identification failed", //17
				"Invald start", //18 
				"Confiiguration failure", //19 
				"Serial comunication initialisation failure",//20 
				"Fiscal printer initialization in process...", //21
				"Different tax number in fiscal printer and Item", //22
				"", //23 
                "Invalid document removal", //24
				"Fiscal printer communication error", //25
                "Unfiscalised fiscal printer detected", //26
				"Fiscal printer unavailable", //27 
                "Inapproproate fiscal printer firmware detected", //28 
                "Inapproproate fiscal printer detected", //29 
                "Paper missing in fiscal printer.\nPlease change paper before answering question", //30
				"Fiscal printer didn’t perform necessary command", //31 
                "Unsuccesfull action performed on fiscal printer", //32 
				"User authorisation in process", //33
				"Unsuccesfull Authorisation", //34
				"User has no permition to perform selected action", //35
				"End", //36
				"Back", //37 
				"Create", //38 
				"Choose", //39
				"Void",//40
				"List",//41
				"Other", //42 
				"Items", //43
				"Deposit", //44
				"Price List", //45 
				"Cash drawer", //46 
				"Charge", //47
				"Subtotal", //48
				"Cash", //49
				"Collection", //50 
				"Hold receipt", //51
				"Revenue", //52 
				"Reports", //53 
                "Voided receipt", //54
				"Choose fiscal printer report", //55
				"Enter input parameters", //56 
				"X - report", //57 
				"Daily Z - report", //58 
				"Daily Item sales report", //59 
				"Programmed Items report", //60 
				"Diagnostic report", //61 
				"Periodical Sales report", //62 
				"Generating report in process...", //63 
				"Invalid generating report", //64 
				"Create report?", //65 
				"Item search", //66 
				"Deposit selection", //67 
				"Search in process", //68 
				"Invalid search", //69 
				"Unable to find an Item based on required conditions", //70 
                "There is an unfinished receipt", //71
                "Forbiden action", //72
                "End of work for user?", //73
                "Item sales is not possible", //74
                "Unknown Item", //75
                "Irregular item price", //76
                "Irregular Item tax", //77 
				"Item sales error", //78 
                "Invalid item barcode", //79
                "Invalid item data", //80
                "Invalid item quantity", //81
				"You have reached the number of items that can be processed by fiscal printer", //82
				"Invalid database entry", //83
				"Flaw removed?", //84
				"Unsuccessful receipt preparation on fiscal printer", //85
				"Unsuccessful printing of receipt on fiscal printer", //86
				"It is not possible to create the receipt", //87
				"Do You want to create a receipt?", //88
				"Payment is not necessary", //89
				"Cash", //90
				"Payment Card", //91
				"Cheque", //92
				"Delete", //93
				"Payment amount is not in defined range",	//94
				"Amount of change of non cash payments is greater then allowed", //95
				"Status", //96
				"Synchronisation of Items in fiscal printer", //97
				
				"Preparing End of the day in process...", //98
				"End of day procedure succeded",//99
				"End of day procedure incomplete", //100
				"End of day procedure and creating report?", //101
				"End of day procedure not allowed", //102
				"There are opened shift activations", //103
				"List of opened shift activations", //104
				"Unsuccessful End of Day ", //105
				"Closing shift activation incomplete", //106

				"Transfering data to Server in process...", //107
				"Error during Transfering data to Server", //108
				"Error during Item synchronization", //109
				
				"Cashing out and closing shift activation", //110
				"Deposit/Cash out", //111
				"Cash out amount is not within allowed range", //112
				"Cash out has been successfully stored in a fiscal printer", //113
				"Cash out has not been successfully stored in a fiscal printer", //114

                "DEPOSIT LIST",	//115
				"    CASH REGISTER           FREE        ",	//116
				"    CASH REGISTER      NOT IN FUNCTION  ", //117
				"ITEMS NUMBER  AMOUNT", //118
				"VOID    ", //119
				"     ALL ITEMS      |       VOIDED       ", //120
				"Irregular Item amount",	//121
				"Item data", //122
				"Quantity discountS", //123
				"Return of goods", //124
				"Receipt data unavailable", //125
				"Receipt doesn’t contain items that can be returned", //126
                "Return of goods not possible",	//127
                "Shortage of cash in fiscal printer", //128
				"Reset", //129
				"Cancel", //130
				"Cash register", //131
				"Receipt", //132
				"Search receipts", //133
				
				"Deposit succesfuly stored in fiscal printer", //134
				"Deposit not succesfuly stored in fiscal printer", //135
				"Start date", //136
				"End date", //137
				"Irregural parameters", //138
				"Limit of receipt items of fiskal printer",	//139
				"Limit of receipt amount of fiscal printer", //140
				"Number of coupons for customer", //141
				"Discount", //142
                "Discount for all items",	//143
				"Business partners - Search", //144
				
				"Number of days to pay", //145
				"Invoice", //146
				"Preparing Proforma invoice", //147
				"Creating invoice?", //148
				"invalid server processing", //149
				"Document doesn’t exist on server", //150
				"Document on server isn't configured properly ",	//151
				"Invalid document processing on server", //152
				"Configuration doesn’t support operations with central server", //153
				"Proforma invoice", //154

				"Creating proforma invoice?", //155
				"Searching Proforma Invoices on server...", //156
				"List of Proforma Invoices", //157
				"Error during Client-Server Proforma invoice preparing", //158
				"Customer Card",	//159
				"Please register customer card...",	//160
                "Error during card identification", //161
				"Invalid customer card data", //162
				"Error during Card processing", //163
				"Operational error", //164

				"Customer card server not available", //165
				"Customer card verification in process...", //166
				"Customer card owner", //167
				"Customer card user", //168
				"Original receipt amount", //169
				"Payment amount", //170
				"Amount for additional payment", //172
				"Please perform customer card verification...", //173
				"Selected item doesn’t allow discount", //174
				"Error during processing customer card transaction", //175
				
				"Transaction with selected card is not possible...", //176
				"Transaction value exceeds periodical sales limit", //177
				"Isuficient card amount, user has no rights to perform additional payments", //178
				"Transaction processing in progress...", //179
				"Invalid customer card",	//180
				"Customer card expired",	//181
				"Customer card currently blocked",	//182
				"Customer card transaction denied on server",	//183
				"Operational error during customer card server processing",	//184
				"NUMBER OF COUPONS:", //185
				
				"***********************************", //186
				"____________________________________", //187
				"TRANSACTION REPORT", //188
				"Receipt:", //189
				"Card:", //190
				"Additional Payment:", //191
				"Discount:", //192
				"Transaction:", //193
				"TRANSACTION CONFIRMATION (CASHIER)", //194
				
				"Creating receipt without payment", //195
				"Povraćaj kaucije", //196
				"Free of charge promotional receipt!", //197
				"Current receipt is chosen from promotional system as free of charge. Receipt is printed automaticaly and it closes as free promotional receipt.", //198
				"Customer doesn’t pay this receipt!", //199
				"Receipt FREE OF CHARGE", //200
				"Precessing promotional system", //201
				"Voiding last item", //202
				"RECEIPT TRANSFER SUCCEDED", //203
				"Required quantity exceeds maximal quantity",	//204
				
                "Confirm quantity?", //205
				"Proforma Invoice contains quantities that are incompatible with fskal printer", //206
                "Korišćenje aplikacije zahteva validnu Albeno licencu", //207
                "Status", //208
                "Application licence validation in progress", //209
                "Show server of Free Receipt successfully informed.", //210
                "Error during communication with Show server of Free receipt.", //211
                "Critical situation detected during creating a receipt in database!", //212
                "Please restart your computer to avoid unexpected situations.", //213
                "PLEASE EXIT APPLICATION AT ONCE AND RESTART YOUR COMPUTER!!!", //214
				
                "Time", //215
				"Set", //216
                "WINTER TIME - Time is moving one hour back [-1]", //217
                "SUMMER TIME - Time is moving one hour forward [+1]",	//218
				"Setting time?", //219
                "Performing this operation is possible only ONCE during the calendar year!", //220
                "Correction Summer/Winter time", //221
                "Setting time in progress...", //222
				"Function not available!", //223
				"Setting requires to perform Z-report procedure first", //224
				
                "Wpos Receipt", //225
				"Cancel Receipt processing?", //226
				"Receipt processing", //227
				"Invalid Receipt processing", //228
				"Receipt processing in progress",	//229
				"Server - Client receipt synchronization error", //230
				"Receipt creation in process...", //231
                "Server - Client receipt synchronization in progress",	//232
                "Nedozvoljena Količina Kaucije", //233
                "Provera Kaucije", //234
				
				"Shutting down Your computer?", //235
				"Kpos Receipt", //236
				"Removing all Receipt items?", //237
				"Kpos customer card", //238
				"Kpos customer", //239
				"Kpos customer reset", //240
				"Reseting Kpos Custommer?", //241
				"Anonymus Custommer", //242
                "Irregular Card Code", //243
				"Code canceled", //244
				
				"Card verification in process... ", //245
				"Import", //246
				"There is no document with defined parameters", //247
				"Invalid data", //248
				"Selection of Documents for import", //249
				"Document processing...", //250
				"Error during document process", //251
				"Invalid Document", //252
				"Error during Server-Client document process", //253
				"Import selected document?", //254
				
				"Selected document exceeds number of free items", //255
				"Unknown Card balance", //256
                "Report - Current Card Balance",	//257
				"Current Card Balance", //258
				"Current Card balance processing...", //259
				"", //260 placeholder
				"Do you want to use discunt?", //261
				"Cumulative: ", //262
				"Receipt discount selection", //263
				"Please select discount or cancel action...", //264
				
				"Selection of cumulative discount?", //265
				"Amount [without discount]:", //266
				"Price list discount:", //267
				"Cumulative discount", //268
				"Value discount", //269
				"Cumulative:", //270
				"Discount:", //271
				"Error during Receipt processing", //272
				"It is necessary to repeate creating the receipt process", //273
				"Perform restart of application", //274
				
				"Printing Card Balance?", //275
                "CUMULATIVE DISCOUNT BALANCE", //276
				"User:", //277
				"Amount:", //278
				"Discount:", //279
				"Amount of Discount:", //280
				"Card:", //281
                "CUMULATIVE DISCOUNT CONFIRMATION", //282
				"Total discount:", //283
				"(signature)", //284
				"Commercial Discount:",	//285

				"Value discount:", //286
				"Cumulative discount:",	//287
				"VOIDED", //288
				"code", //289
				"Cum.Discount", //290
				"Cum.Discount", //291
				"Copy", //292
                "This card is not allowed in your RVC", //293
                "Selected Card processing is not possible...", //294
                "Custommer card - Report", //295

                "Custommer card - Report, Payment",	//296
				"Custommer card Payment processing?", //297
                "Customer card valid until", //298
                "Possibility of payment", //299
                "Currnet value of monthly revenue", //300
                "Current discount percentage", //301
                "Payment transaction succesfull!", //302
                "Print Card status?", //303
                "CURRENT STATUS", //304
                "Expires:", //305

                "Credit:", //306
                "Monthly revenue:", //307
                "Percentage:", //308
                "Payment report (Cashier)", //309
                "Payment:", //310
                "Invalid printer printing!", //311
                "Repeat the priniting?", //312
                "PAYMENT CONFIRMATION", //313
                "Fiscal printer not ready to work!", //314
                "Fiscal printer signals irregular date or time!", //315

                "Fiscal printer signals irregular display!", //316
                "Irregular setup of Fiscal printer!", //317
                "Prize code: ", //318
                "Please enter Custommer card Code...", //319
                "Enter Code ", //320
                "Authorisation of Custommer card using Code", //321
                "Available amount:", //322
                "ERROR:322", //323
                "Balance:", //324
                "Available • Payments", //325

                "Payment possibility", //326
                "Payable:", //327
                "Discount (#%):", //328
                "Invalid document reservation", //329
                "Invalid release of reserved order", //330
                "Invalid exceed of payment amount", //331
                "Invalid exceed of maximum payment length", //332
                "Communication initialization Error", //333
                "Command Timeout\nPossible device issue or lack of paper.", //334
                "Undelivered Error Provider description", //335

                "Provider process (F-Link) not active", //336
                "Error during Provider Communication initialization", //337
                "System detected data that remained during the F-Link process. It is necessary to perform previous phase manualy or using f-link aplication", //338
                "Provider failed to create a receipt.  It is necessary to perform previous phase manualy or using f-link aplication.", //339
                "Provider didn’t create receipt succesfully", //340
                "Canceling receipt allowed (with no consequences).", //341
                "Remove curent items from receipt?", //342
                "Invalid payment voucher processing", //343
                "Voucher Code contains invalid data format or control digit.", //344
                "Voucher Code contains invalid data.", //345

                "Voucher valid until (%1) date expired.", //346
                "Amount (%1) Voucher exceeds currently allowed payment amount.", //347
                "Voucher serial code allready exits.", //348
                "Critical irregularity during receipt creation. It is NECESSARY to void receipt using F-Link provider", //349
                "Printing attempt refused and succesfully removed.\nReceipt is not created, it has to be reinserted.", //350
                "Discount on receipt amount (%1%)", //351
                "ACTIVATED DISCOUNT %1%", //352
                "RECEIPT DISCOUNT", //353
                "Activated discount:", //354
                "Discount Amount:", //355

                "Invalid Action price list processing", //356
                "Current Action discount requires defined payment", //357
                "Would you like to use action discount?", //358
                "Discount: %1", //359
                "Current Action discount contains invalid settings", //360
                "", //361 placeholder
                "KPOS Document Import", //362
                " DOCUMENT BAR CODE", //363
                "TYPE/DOCUMENT No.", //364
                "Scan or enter Document Bar code...", //365

                "Select document type and enter Document number...", //366
                "Invalid document - Cumulative items required", //367
                "Removing document will remove all receipt items", //368
                "Confirmed quantity exceeds maximum allowed quantity", //369
                "Payment type Import document (Invoice) not allowed", //370
                "", //371 placeholder
                "Payment type - Invoice", //372
                "Import document allows only confirmation of existing items.\nAdding new items not allowed.", //373
                "Creating Invoice disabled. Not enough doposit in drawer.\nPlease enter deposit.", //374
                "Invalid receipt number Check on server.", //375

				"Amount", //376
                "Return of goods:", //377
				"TOTAL", //378
				"CHANGE ", //379
                "Would you like to measure item quantity using scale?", //380
				"Meassuring quantity... ", //381
                "Invalid reading quantity", //382
				"Invalid measuring item quantity", //383
				"Invalid reading", //384
				"Scanned quantity is not acceptable for fiscal printer", //385

                "Item is not defined for using scales", //386
                "Deposit (kaucija) is defined for using scales", //387
                "Multiplicated Items are not valid for scale measurment", //388
                "Scale signals measurment instability", //389
                "Scale signals negative weight", //390
                "Scale signals ZERO satus", //391
                "Scale communication is not in expected condition", //392
                "Scale signals UF measurment (below limit)", //393
                "Scale signals OF measurment (above limit)", //394
				"Scale signals invalid quantity", //395

                "Communication Error", //396
                "Service Invoice Receipt", //397
                "Receipt contains payment (Invoice) that is not activated for use.", //398
                "Invalid SQL data structure", //399
                "Shift activation has entered deposit. After logging off ir is not possible to cash out deposit.\nDo you want to countinue?", //400
                "Invalid User login Shift check! Logout not possible.", //401
                "Control weighting Error! ", //402
                "Please measure scanned item.", //403
                "Please scan and measure item again.", //404
                "Invalid weight", //405

                "Scale operation Error", //406
                "Repeat weighting?", //407
                "Cashing out?", //408
                "Scale communication error.", //409
                "Scale does not respond. ", //410
				"No check", // 411
				"Would you like to add an item without weighting?", // 412
				"Weight from label: ", // 413
				"Control weight: ", // 414
				"Difference: ", // 415
				"Previous", // 416
				"Next", // 417
				"Coupons", // 418

				"YES\nControl weight", // 419
				"NO\nWeight from label", // 420
				"Continue?", // 421
				"Loyalty", // 422
				"Invalid Loyalty Coupon Code", // 423
				"Loyalty customer not recognized", // 424
				"Loyalty coupon cannot be applied", // 425
				"Deactivate Loyalty custommer?", // 426
				"Enter Loyalty card", // 427
                "Deactivate loyalty", // 428
                
				"Invalid Prize coupon - bar code allready exists", // 429
				"Shopping Coupon", // 430
				"Scan the Coupon, please.", // 431
				"Invalid date on Barcode.", // 432
				"Item Expired", // 433
				"invalid Coupon discount.", // 434
				"Discount Coupon can not be used in this Store.", // 435
				"Discount Coupon not activated.", // 436
				"Discount Coupon valid only for certain loyalty custommers.", // 437
				"Discount Coupon allredy used.", // 438
				"Discount Coupon already scanned.", // 439
				"Discount Coupon", // 440
				
				"With this shopping you ", // 441
				"saved {0} {1}.", // 442
				"Unused discount coupons:", // 443
				"Delete", // 444
				"Barcode Coupons will not be used because there is a holded receipt", // 445
				"Hold receipt?", // 446
				"Loyalty customer authorisation will be cancelled", // 447
				"You can use only one Discount Coupon per Receipt.", // 448
				"Creating Receipt from Invoice curently unavailable because of deposite in cash drawer.\nPlease enter deposit.", // 449
				"Local", // 450
                
				"Please call support and enter password.", // 451
				"Temporary settings for local till working mode.", // 452
				"Till succesfully set up.", // 453
				"Invalid password.", // 454
				"Discount amount %1", // 455

				"Document", // 456 
				"Document import", // 457 // Dokument
				"Document number", // 458 // Broj dokumenta
                "Server not available", // 459
				
				"Item", // 460
				"Please, scann item to get discount", // 461
				"Invalid Item", // 462
				"Would you like to try again?", // 463
				"Selected item is not in item group that can have discount.", // 464
				"Items by choice", // 465
				"Item alredy has discount.", // 466
                "Item price issue",	// 467
                "Invalid Item quantity for selected Item.",	// 468
                "Would you like to give additional loyalty coupon?", // 469
                "Cashier Till Logon to the POS terminal.", // 470
				"Cashier Till Logout from the POS terminal.", // 471
				"POS terminal payment.", // 472
				"Amount", // 473
				"Sales", // 474
				"Installments sales", // 475
				"Card - POS terminal", // 476
				"Swipe your card on terminal.", // 477
				"invalid transaction.", // 478
				"Pos Terminal Issue.", // 479 
				"Authorisation number", // 480
				"Transacion number", // 481
                "Installments", // 482
                "Confirm POS Terminal transaction?", // 483
				"Amount: %1\nInstallments: %2", // 484
				"Cashier and POS Terminal Code are not defined. EFT working mode not possible.", // 485
                "Invalid Logon. Till operates without EFT mode.", // 486
				"Voiding transaction.", // 487
				"Other EFT parameters not set. EFT working mode not possible.", // 488
				"Cashieer Logout.", // 489
                "Coupon with receipt.", // 490
                "Invalid customer Authorisation.", // 491
				"        R E C E I P T         ", // 492


				"        RETURNED GOODS        ", // 493
				"Item    Qty.          Amount  ", // 494
                "------------------------------", // 495
                "TOTAL:", // 496
                "   AMOUNT FROM CASH REGISTER  ", // 497
				"BI:", // 498
				"Customer:", // 499
				"ID:", // 500
				"Signature:", // 501
				"Terminal not available.", // 502
				"Closing day procedure on POS terminal.", // 503
				"Invalid Closing day procedure on POS terminal.", // 504
				"Daily revenue:", // 505
				"(Paid by Cards)", // 506
				"Daily limit:", // 507
				"Transaction limit:", // 508
				"CARD HAS NO DATA. CALL XXXX XXX XXX", // 509
				"AMOUNT", // 510
				"RETURN:", // 511
				"Serial number", // 512
				"Please scan serial number", // 513
				"MANUAL DISCOUNT", // 514
				"Till", // 515
				"Logon", // 516
				"Cutting paper", // 517
				"Payment alowed only with loyalty card", // 518
				"invalid payment", // 519
				"invalid Loyalty card number", // 520
				"ACTION DISCOUNT", // 521
				"There are no items on receipt on which we can give discount", // 522
				"Item discount disallowed", // 523
				"TOTAL:", // 524
				"PAID:", // 525
				"CHANGE:", // 526
				"Invalid printer initialization", // 527
				"Exit till", // 528
				"You earned discount of {0:0.00}%", "on following items in amount", "of:",
				"Total discount amount {0:#.00} {1}.", // 529
				"NONFISCAL RECEIPT", //530
		        "DAILY REPORT", //531
				"TAX:", //532 
				"TOTAL:", //533
				"DEPOSIT PLUS", //534
				"DEPOZIT MINUS", //535
				"CASH:", //536
				"VOID", //537
				"No sales in selected period", //538
				
				"X REPORT", //539,
				"PERIODICAL REPORT", //540
				"Language not supported", //541
				"There are no items for discount", //542
				"Insufficient bill amount", //543
				"Loyalty card has not been registered", //544
				"Unused discount coupons", //545
				"Balance", //546
				"Payments:", //547
				"MONTHLY LIMIT", //548

				"PERSONAL PAYMENTS", //549
				"CONDITIONED DISCOUNT BY GROUPS", //550
				"AVAILABLE", //551
				"OTHER PAYMENTS", //552
				"Available", //553
				"Monthly limit:", //554
				"Pers. pay.:", //555
				"Available:", //556
				"External Loyalty", //557
				"Promotional Coupon", //558
				
				"It is not possible to create the receipt. Document treatment has been aborted.", //559
				"Incorrect card type.",//560
				"Partner is blocked.",//561
				"Other documents",//562
				"Issued Points",//563
				"Remaining points: ",//564
				"Free trade items",//565
				"Trade item is not free.",//566
				"Maximal number of days to pay has been exceeded.",//567
				"All invoices",//568

				"Shift activation has been closed in local, another has to be opened on the Server!", //569 
				"The remaining time to make the payment...",//570
				"The payment completed successfully...closing communication...", //571
				"The payment completed successfully...please wait...", //572
				"Predicted time for payment has expired...connection was terminated...", //573
				"Click the message to continue", //574
				"Would you like to print the document?", //575
				"Document is forwarded to printing service", //576
				"Cash account", //577
				"Windows service configuration incomplete. Printing is not possible.", //578
				
				"Would you like to print Cash account?", //579
				"Windows service configuration incomplete, printing will not be possible !!!", //580
				"Printing via windows service incomplete.", //581
				"Legal entity", //582
				"Person", //583
				"Name and surname", 
				"Address", 
				"City", 
				"Comment", //587
				"<<", //588

				">>", 
                "Invalid configuration, missing data in table", //590
                "Data has insufficient amount of digits", 
				"Would you like to print the document?", 
				"Pro-forma invoice search - Person", 
				"Pro-forma invoice number", 
				"Name/surname", 
				"Payment types", 
				"Downloading document items", 
				"Choose the type of pro-forma invoice", 
                "Choose the type of invoice", //599

                "Error while trying to upgrade the till to newer version...",  // 600
                "Please check necessary configuration regarding automatic upgrade of till\n(Source path, destination path)", // 601
				"Starting automatic upgrade of till", 
				"Current till version", 
				"New till version", 
				"CONFIRM THE OPERATION BY CLOSING THIS MESSAGE", 
				"Upgrade to a newer version aborted", 
				"CALL YOUR ADMINISTRATOR", // 608
				"Installation of a newer version not successful", 
				"The amount allowed for the refund", 
				"DEPOZIT MINUS - allowed amount", // 611
				"Only items on discount", 
				"Show all items", 
				"With this purchase you will save: {0} {1}", // 614
				"Bill preview with discounts applied", 
				"Payment type - invoice", // 616
				"New till version is not available", 
				"Forsed discount", 
				"List of allowed forsed discount percentages", // 619
				"List of items - bill preview", 
				"Select an item to which discount should apply", 
				"Not an option" + System.Environment.NewLine, // 622
				"Action discount item", 
				"Allowed amount of discount exceeded", 
				"Quantity", // 625
				"Maximum allowed quantity", 
				"Maximum  discount allowed on item", 
				"Would you like to apply discount on item?", // 628
				"Maximum quantity for given discount percentage", 
				"Exit", 
				"Cancel", 
                "Dear", //632
                
				"Happy Birthday",
				"Happy Slava",
				"Best wishes from company",
                "internal cards service accessible", //636
                "internal cards service NOT ACCESSIBLE!!!",
                "internal cards service REQUIRES YOUR ATTENTION!!!",

                "Error while opening shift",  // 639
				"Due to the unexpected circumstances, the last receipt recovery will follow...",
				"no. ", // 641
				"Registered loyalty card",
				"Barcode discount coupons",
				"NOTE: you can continue to work on the bill or\nyou can void it.",
				"Some items have THEFT TAG protection",
				"Use of Price list will be recorded!",

				"Activate", // 648
				"Activate + register", //Activate + register
				"Loyalty card activation not successful",
				"Card activation succeeded !!!",
				"Loyalty card has not been activated yet. Choose one of the following options...",

				"After you close the message ,the loyalty card registration will occur",
				"Loyalty card owner",
				"Documents\nfiscal print", //656
				"Folder path not accessible",
				"The file does not exist (DocumentsPos.txt)",
				"No data for import", //659
				"Processing documents in progress", //660
				
				"Number of imported documents", //661
				"Earlier sent to fiscal printer", //662
				"Printed in total", //663
				"Printing to fiscal printer items of imported documents",
				"Would you like to import and print document items to fiscal printer?",
				"ERROR WHILE PRINTING IMPORTED DOCUMENTS. CHECK PRINTER AND TRY AGAIN?\n(opcion NO will archive imported file and return to POS)",
				
				"List of banned items on the bill",
				"Banned items cancellation in progress...",
				"Some errors occurred while processing the list of banned items",
				"In order to close the form, you have to remove the whole list of banned items", // 670
				"Remove all",
				"Delete current item",
				"Number of banned items",
				"Activate card", // 674
				"Card is not meant for activation. Option is not available.", // 675
				"Replenish", //676
				"Replenish account via EFT", //677
				"Invalid amount for replenish account via EFT", //678
				"Maximum amount allowed:", // 679
				"POS terminal (EFT) settings are missing.\nPlease check configuration.", // 680

				"Cancel Self-Scan bill", 
				"Self-Scan", 
				"Non existent database on server. Contact your administrator.\n\nServer: {0}\n\nDatabase: {1}", 
				"Partial rescan", 
				"Full rescan", 
				"Refresh", 
				"Period is not valid, check date.", 
				"Full Scan options",
				"End of full scan",

				"CHECKOUT DISCOUNT",
				"Choose a type of discount",
				"Initial discount %",
				"Business partner",
				"Enter the proforma invoice number",  // 695
				"Control amount is not valid",
				"The given report is empty",
				"Total amount has to be greater or equal to voucher value",
				"Voucher has already been used",
				"Voucher has expired. Valid thru ( {0} )",

                "Irregularities when processing a payment voucher",  // 700
                "Irregularities when applying the payment voucher",  // 701
                "Total amount is less than minimal defined by the payment voucher",  // 702
                "Code:",  // 703
                "Item type is not compatible with other items on the receipt",  // 704
                "Item type is not compatible with other items on the receipt",  // 705
                "Protected price",  // 706
                "Item is not meant for discount",  // 707
                "Ostale usluge",  // 708
                "UBP",  // 709

                "Remove scanned account",  // 710
                "Check payment slips",  // 711
                "Authorize payment slips",  // 712
                "Void payment slips",  // 713
                "Echo test",  // 714
                "PAYMENT SLIP DATA SCANNING IN PROGRESS...PLEASE WAIT",  // 715
                "Current account",  // 716
                "All accounts",  // 717
                "Remove all scanned payment slips from the list (before proccessing)...",  // 718
                "Void proccessed account...",  // 719
                "No data",  // 720
                "Payment order has already been canceled",  // 721
                "DISCOUNT AMOUNT",  // 722
                "Receipt no",  // 723
                "Automatic deposit - out prior to session off",  // 724
                "Difference between deposit in and out",  // 725
                "Server authentication error",  // 726
                "Server communication error",  // 727
                "Unknown format message received from server",  // 728
				"MODEL SKENIRANJA 1 - PARSIRANJE TEKSTA",  // 729
				
				"MODEL SKENIRANJA 2 - PUTEM DELIMITERA",  // 730
				"Loyalty card info",  // 731
				"CARD INFO",  // 732
				"Diplomats receipt",  // 733
				"Embassy",  // 734
				"Diplomatic Representation",  // 735
				"Automatic apportionment",  // 736
				"Register new loyalty card",  // 737
				"Redemption",  // 738
				"Other payees",  // 739
				
				
				"Next payment",  // 740
				"GIFT card", //741
				"Replenish amount on GIFT card",  // 742
				"Insert card number",  // 743
				"Insert replenish amount",  // 744
				"PLEASE INSERT REPLENISH AMOUNT",  // 745
				"ITEM IS NOT ALLOWED ON THIS RECEIPT",  // 746
				"GIFT CARDS CAN BE USED ONLY ON A SEPARATE ACCOUNT", //747
				"Deleting GIFT cards from the list is not allowed",  // 748
				"Administrat. ban",  // 749
				
				"Search employees by personnel ID (or last name/name)", // 750
				"Successfully registered Free items:",  // 751
				"Export items to document",  // 752
				"Export",  // 753
				"Do you wish to remove items from the list?",  // 754
				"Send data to IRS server",  // 755
				"Info - is SIM card part od mobile network (GPRS yes/no)",  // 756 
				"ECHO (Check server communication)",  // 757
				"Additional options (SIM, GPRS, server)",  // 758
				"Synchronize time of fiscal printer with POS",  // 759
				
				
				"DateTime synchronization of fiscal printer and POS finished", // 760 
				"DateTime difference between printer and POS. Do you want to synchronize printer datetime with POS?",  // 761 
				"Printer",  // 762
				"POS",  // 763
				"Deposit amount required",  // 764
				"Incorrect date.",  // 765
				"Register card by scanning bar code\n(or by entering customer's phone number)",  // 766
				"LANTARIO card",  // 767
				"PROCESSING CARD {0} ...PLEASE WAIT",  // 768
				"INCORRECT CARD NUMBER {0}",  // 769
				
				"AUTHORIZATION FAILED /ERROR 401/",  // 770
				"* INTERNAL SERVER ERROR /error 500/\nREDEMPTION IS NOT AVAILABLE AT THE MOMENT",  // 771
				"* TIMEOUT EXPIRED /error 408/\nREDEMPTION IS NOT AVAILABLE AT THE MOMENT",  // 772
				"* SERVICE FOR CARD REGISTRATION IS NOT AVAILABLE /error 503/",  // 773 
				"SERVICE FOR CARD REGISTRATION IS NOT AVAILABLE",  // 774 
				"ON LINE vouchers issuing",  // 775 
				"Points",  // 776 
				"Current",  // 777 
				"Warning: The voucher may not be reusable without changing it's status in database",  // 778 
				"ERROR WHILE CHANGING\nVOUCHER STATUS ON LINE",  // 779
				
				"Incorrect voucher length",  // 780
				"Voucher has unhandled status!!!",  // 781
				"USING VOUCHER ON LINE",  // 782 
				"Failure to use voucher",  // 783
				"Voucher does not exist!",  // 784
				"Voucher has been cancelled",  // 785
				"Voucher is not active",  // 786 
				"Voucher has been already used!",  // 787
				"YOU'VE ISSUED ALL UNCLAIMED VOUCHERS:  {0}",  // 788
				"NUMBER OF VOUCHERS FOR ISSUING:  {0}",  // 789
				
				"SCAN VOUCHER....",  // 790
				"ERROR WHILE SCANNING VOUCHER....",  // 791
				"VOUCHER HAS BEEN ACTIVATED",  // 792
				"Voucher issued by:",  // 793
				"Voucher issued on:",  // 794
				"Voucher issued in:",  // 795
				"Amount:",  // 796
				"Valid from:",  // 797
				"Valid thru:",  // 798
				"Series:",  // 799
				"Print status - LANTARIO CARD",  // 800
				
				"Check printer status",  // 801
				"Owner: ",  // 802
				"Previous points: ",  // 803
				"Current points: ",  // 804
				"Used points: ",  // 805
				"State: ",  // 806
				"LANTARIO CARD  – preview",  // 807
				"LANTARIO CARD NUMBER",  // 808
				"Card owner (user):",  // 809
				"Telephone number:",  // 810
				"Card status:",  // 811
				"Voucher analytics - preview",  // 812
				"For claim:".ToUpper(),  // 813
				"Unused:",  // 814
				"Used:",  // 815
				"LANTARIO",  // 816
				"Prijava LANTARIO kartice",  // 817
				"Data processing....please wait",  // 818
				"Force close fiscal receipt (if open)",  // 819
				"SERVER ERROR\nCollected point will be assigned to the cardafterwards",  // 820 
				"ARE YOU SURE? FISCAL PRINTER WILL VOID THE RECEIPT!\n\n(restarting application will recover the bill items)",  // 821
				
				"Application will shut down automatically!",  // 822
				"Total items count on the receipt",  // 823
				"Price per unit",  // 824
				"Price",  // 825
				"QR code",  // 826 
				"2D code",  // 827 
				"Input quantity",  // 828 
				"Item is not measurable",  // 829 
				"Please verify quantity",  // 830 
				"Input of decimal quantity is not allowed", // 831

				"Collected points will be calculated afterwards",  // 832
                "All items to salesman",  // 833
				"Salesman",  // 834
				"Customer voucher service is not available",  // 835
				"SCANNING",  // 836
				"Item tax rate is not valid for sale",  // 837
				"On Line voucher",  // 838
				"Issued On Line voucher activation",  // 839 
				"Voucher is active",  // 840
				"Issue date",  // 841
				
				"WOULD YOU LIKE TO REVERT VOUCHER STATUS TO ISSUED?",  // 842
				"Voucher status : USED",  //843
				"Voucher successfully activated",  // 844
				"Service is currently unavailable. Voucher status will be activated automatically afterwards",  // 845 
				" - Suggested number of installments: [{0}]",  // 846  
				"INSTALLMENT AMOUNT IS LESS THEN ALLOWED!{0}{0} - Minimum installment amount:  {1} {3}{0}{0}{2}",  // 847
				"Create new receipt with amount",  // 848
				"Void whole receipt",  // 849
				"Number of returned items",  // 850
				"No items to be returned",  // 851
				
				"Bulk discount",  // 852
				"Allowed discount expiration date",  // 853
				"Apply discount for quantity",  // 854
				"There are no items to apply discount",  // 855
				"Varify cover packaging",  // 856
				"Manage cover packaging", // 857
				"Managing cover packaging is not possible",  // 858
				"Please input cover packaging quantity",  // 859
				"Secondary cover packaging",  // 860
				"Did the customer bring cover packaging?",  // 861
				
				"Input of cover packaging is managed at the end of the bill",  // 862 
				"Maximum allowed item price",  // 863 
				"Item price",  // 864 
				"Purchase with cash back",  // 865
				"Cash back",  // 866 
				"Enter cash-back amount",  // 867 
				"Please enter cash-back amount",  // 868 
				"Insufficient cash amount in hand (cash register)",  // 869 
				"Cash amount in hand (cash register)",  // 870 
				"Amount is greater then allowed",  // 871 
				
				"Confirm the cash-back amount",  // 872  
				"Vouchers",  // 873 
				"Issued vouchers",  // 874 
				"Are you sure you don't want to issue voucher?",  // 875 
				"Voucher service is offline",  // 876 
				"There is no voucher status control",  // 877 
				"Failed to process imported document on back office",  // 878 
				"Enter the document number",  // 879 
				"Document not found.",  // 880
				"Multiple documents found that meet the search criteria.",  // 881
				
				"Import items of the ONLINE document",  // 882
				"Do you want to mark the document as used?",  // 883
				"Receipt voided, total amount zero.",  // 884
				"Account items will be removed from the list before importing the document.",  // 885
				"The expiration date is no longer valid",  // 886 
				"Would you like to import another document?",  // 887 
				"Selected document is already imported",  // 888 
				"The amount of change is not within intended limits",  // 889 
				"Amount of change",  // 890
				"Add card type manually",  // 891
				
				"Deposit in(to) the register",  // 892
				"CONFIGURATION HAS CHANGED ,PLEASE CONTACT YOUR ADMINISTRATOR:\n\n",  // 893
				"Change:",  // 894 
				"Sales price is higher than price list one",  // 895
				"LAST TRANSACTION DATE", // 896
				"Sken za tren", // 897
				"Sken za tren-Close receipt", // 898
				"Sken za tren-Cancel", // 899
				"Referential number", // 900
				"Period", //901
				"Print copy",  //902
				"Payment type is not defined", // 903
				
				"No items on fiscalization invoice", // 904
				"Current tax rates", // 905
				"About ESIR", // 906
				"Training", // 907
				"Verify PIN", // 908
				"Refaction", // 909
				"Void advance", // 910
				"Not available", // 911
				"L-PFR status", //912
				"POS terminal did not respond", //913
				
				"Communication with POS terminal interrupted", //914
				"Transaction has been rejected", //915
				"Fiscalize Advance", //916
				"Process Advances", //917
				"ProfitApp aplication", //918
				"Scan code generated in mobile application", //919
				"Insert code", //920
				"ProfitApp", //921
				"Super card", //922
				"Lantario card", //923
				
				"CashBack - collect", //924
				"CashBack - payment", //925
				"Refund is not allowed, some ProfitApp transaction details are missing", //926
				"THE AMOUNT EXCEEDS THE BILL TOTAL", //927
				"PROFITAPP - PAYMENT WITH CASHBACK FUNDS", //928
				"ENTER THE PAYMENT AMOUNT", //929
				"CHOOSE YOUR OPTION", //930
				"Last EFT transaction", //931
				"Last EFT transaction - list of options", //932
				"Choose appropriate slip template", //933
				
				"Start Life", //934
				"Input card code - Start life", //935
				"Confirm surcharge", // 936
				"No surcharge", //937
				"Input receipt number - status check for Start life transaction", //938
				"SCO pos client", //939
				"Buyer's ID - manual", //940
				"Buyer's ID selector", //941
				"Insert date", //942
                @"Show server of free gift for customer has been successfully informed.", //943
                @"Show server of free gift for customer communication error occured.", //944

				"Free gift for customer!", //945
				"Current receipt has been chosen from promotional system.", //946
				"Customer will receive a free gift!", //947
				"Retiree card", //948
				"External App", //949
				"Gift cards issue", //950
				"Gift cards activated", //951
				"Matching deposit", //952
				"Cashback payment", //953
				"Choose the user registration method...", //954

				"Internal card", //955
				"CheckState pos terminal", //956
				"Discount items do not meet the allowed quantity condition.", //957
				 "There are no items in the list for which the coupon is valid", //958
				"THE ITEM HAS A LOWER PRICE AT THE REGULAR PROMOTION", //959
				"POS terminal - archive", //960
				"Transaction date", //961
				"Print complete list", //962
				"Current transaction", //963
				"Close day date", //964
				
				"Select discount", //965
				"Remove discount", //966
				"Barcode coupon bill discount", //967
				"Barcode coupon trade item discount", //968
				"Price tag of the item before the expiration date discount is not printed, the discount is not available.", //969
				"Price tag of the item (breakage, damage) is not printed, the discount is not available.", //970
				"Pause-break", //971
				"Gotovinski račun-pib", //972
				"Kartica-ceo iznos", //973
				"ENTER PASSWORD TO SIGN IN...", //974
				
				"Import document - bill does not exist", //975
				"Bill refund via created document", //976
				"Refund type selection", //977
				"Bill refund via created document (from another store)", //978
				"List of available stores", //979
				"REFUND PREVIEW", //980
				"Loyalty card", //981
				"Do you wish to continue?", //982
				"Refund via document", //983
				"LOYALTY CARD MONEY REFUND" //984
			};

            #region GRESKA
			// This is the table Initialize selects for the Serbian language id. It is also the
			// table that is active from the start, before Initialize runs. Its positions must line
			// up with the other two tables, because callers switch language without changing the
			// index they read. For example, position 6 gives "DA" here where the English table
			// gives "Yes". When adding a message, append it at the same position in all three
			// arrays, or an index in one language will return another message's text.
			list4 = new[] 
			{ 
                "Greška", //0
				"Poruka", //1
				"Obaveštenje", //2
				"Potvrda", //3 
				"Prijava", //4
				"Autorizacija", //5
				"DA", //6
				"NE", //7 
				"Molim sačekajte...", //8 
				"Albeno Pos - ", //9
				"(c) 2005-2010 Albeno. Sva prava zadržana.", //10 
				"Identifikacija korisnika u toku", //11
				"Nepoznat korisnik", //12
				"Nedozvoljena vrednost preduzeća", //13 
				"Nepoznata kasa", //14
				"Korisnik nema dozvolu za rad", //15
				"Neuspešna registracija korisničke prijave", //16 
				"Identifikacija neuspešna", //17
				"Onemogućen uspešan start", //18 
				"Neodgovarajuća konfiguracija", //19 
				"Greška u inicijalizaciji serijske komunikacije",//20 
				"Inicijalizacija fiskalnog štampača u toku...", //21
				"Razlika u poreskoj stopi artikla i fiskalnog štampača", //22 
				"", //23
				"Neuspešno uklanjanje zaostalog dokumenta fiskalnog štampača", //24 
				"Greška u komunikaciji sa fiskalnim štampačem", //25
                "Detektovan nefiskalizovan fiskalni štampač", //26
				"Fiskalni štampač nedostupan", //27
                "Detektovan neodgovarajući firmware fiskalnog štampača", //28
                "Detektovan neodgovarajući fiskalni štampač", //29
                "Detektovan nedostatak papira na fiskalnom štampaču\nMOLIM ZAMENITE PAPIR PRE ODGOVORA", //30 
				"Fiskalni štampač nije izvršio neophodnu komandu", //31
                "Neuspešno izvršenje akcije na fiskalnom štampaču", //32
				"Autorizacija korisnika u toku", //33
				"Autorizacija neuspešna", //34 
				"Korisnik nema dozvolu izvršenja izabrane akcije", //35
				"Kraj", //36
				"Nazad", //37
				"Kreiraj", //38 
				"Izaberi", //39
                "Storno", //40
				"Lista", //41
				"Ostalo", //42
				"Artikli", //43
				"Kaucije", //44
				"Cenovnik", //45 
				"Fioka", //46 
				"Naplata", //47
				"Međuzbir", //48
				"Gotovina", //49 
				"Kolekcija", //50
				"Zadržan račun", //51 
				"Pazar", //52 
				"Izveštaji", //53
                "Storno račun", //54
				"Izaberite željeni izveštaj fiskalnog štampača", //55
				"Unesite neophodne podatke", //56 
				"Presek stanja - X izveštaj", //57 
				"Dnevni izveštaj - Z izveštaj", //58 
				"Izveštaj prodanih artikala u toku dana", //59 
				"Izveštaj programiranih artikala", //60 
				"Diagnostički izveštaj", //61 
				"Periodični izveštaj o prodaji", //62 
				"Kreiranje izveštaja u toku...", //63 
				"Neuspešno kreiranje izveštaja", //64 
				"Kreiranje izveštaja?", //65 
				"Pretraga artikala", //66 
				"Pretraga kaucije", //67 
				"Pretraga u toku", //68 
				"Pretraga neuspešna", //69 
				"Nije pronađena stavka koja zadovoljava uslov", //70
                "Postoji nezavršen račun", //71
                "Akcija nije dozvoljena", //72
                "Kraj rada korisnika?", //73
                "Prodaja artikla nije moguća", //74
                "Nepoznat artikal", //75
                "Neregularna cena artikla", //76
                "Neregularna poreska stopa artikla", //77 
				"Neuspešna fiskalna priprema artikla", //78 
                "Neregularan barkod artikla", //79
                "Neregularni podaci artikla", //80
                "Neregularna količina artikla", //81
				"Dostignut broj stavki koje mogu biti uredno procesirane na fiskalnom štampaču", //82
				"Neuspešan upis u bazu podataka", //83
				"Nedostatak otklonjen?", //84
				"Neuspešna priprema računa na fiskalnom štampaču", //85
				"Neuspešno štampanje računa na fiskalnom štampaču", //86
				"Uspešno kreiranje računa nije moguće", //87
				"Kreiranje računa?", //88
				"Plaćanje nije potrebno", //89 
				"Gotovina", //90
				"Platna kartica", //91
				"Građanski ček", //92
				"Obriši", //93
				"Iznos plaćanja nije u dozvoljenim granicama",	//94
				"Iznos kusura bezgotovinskih plaćanja veći od trenutno dozvoljenog", //95
				"Status", //96
				"Sinhronizacija artikala fiskalnog štampača", //97 
				
				"Priprema za završetak dana u toku...", //98
				"Kraj dana uspesno zavrsen",//99
				"Kraj dana nije u potpunosti uspešan", //100
				"Kraj dana i kreiranje izveštaja?", //101
				"Kraj dana nije dozvoljen", //102
				"Postoje neodjavljene prijave korisnika", //103
				"Trenutna lista neodjavljenih prijava korisnika", //104
				"Kraj dana neuspešan", //105
				"Zatvaranje prijave korisnika nije u potpunosti uspešno", //106

				"Prenos podataka na server...", //107
				"Greška prilikom prenosa podataka na server", //108
				"Greška prilikom sinhronizacije artikala", //109
				
				"Predaja pazara i zatvaranje prijave korisnika", //110
				"Kolekcije", //111
				"Iznos kolekcije nije u dozvoljenim granicama", //112
				"Kolekcija uspesno povraćena u fiskalnom štampaču", //113
				"Kolekcija nije uspesno povraćena u fiskalnom štampaču", //114

                "LIST KAUCIJE",	//115
				"        KASA              SLOBODNA    ",	//116
				"        KASA           NIJE U FUNKCIJI ", //117
				"BROJ STAVKI    IZNOS", //118
				"STORNO    ", //119
				"     SVE STAVKE          STORNIRANE     ", //120
				"Neregularna vrednos artikla",	//121
				"Podaci o artiklu", //122
				"Količinski popusti", //123
				"Povraćaj robe", //124
				"Podaci o računu nisu dostupni", //125
				"Račun ne sadrži stavke za vraćanje", //126
                "Povraćaj robe nije moguć",	//127
                "Nedostatak gotovine u fiskalnom štampaču", //128
				"Reset", //129
				"Poništi", //130
				"Kasa", //131
				"Račun", //132
				"Pretraga računa", //133
				
				"Depozit uspešno povraćen u fiskalnom štampaču", //134
				"Depozit nije uspešno povraćen u fiskalnom štampaču", //135
				"Datum početni", //136
				"Datum krajnji", //137
				"Neregularni parametri", //138
				"Limit stavki računa fiskalnog štampača", //139
				"Limit iznosa računa fiskalnog štampača", //140
				"Broj kupona koje je potrebno izdati kupcu", //141
				"Popust", //142
                "Popust na sve stavke računa",	//143
				"Pretraga poslovnih partnera", //144
				
				"Broj dana valute", //145
				"Virman", //146
				"Priprema profakture", //147
				"Kreiranje virmana?", //148
				"Greška prilikom obrade na serveru", //149
				"Dokument na serveru ne postoji", //150
				"Dokument na serveru nije ispravno konfigurisan",	//151
				"Neuspešno kreiranje dokumenta na serveru", //152
				"Konfiguracija ne podrzava operacije sa centralnim serverom", //153
				"Profaktura", //154

				"Kreiranje profakture?", //155
				"Pretraga profaktura na serveru...", //156
				"Lista profaktura", //157
				"Greška prilikom server-klijent pripreme profakture", //158
				"Potrošačka kartica",	//159
				"Molim registrujte potrošačku karticu...",	//160
                "Greška prilikom identifikacije kartice", //161
				"Neregularni podaci kartice", //162
				"Greška Prilikom Obrade Kartice", //163
				"Operativna greška", //164

				"Server za potrošačke kartice nije dostupan", //165
				"Provera potrošačke kartice u  toku...", //166
				"Vlasnik potrošačke kartice", //167
				"Korisnik potrošačke kartice", //168
				"Originalni iznos računa", //169
				"Iznos računa za plaćanje", //170
				"Iznos doplate", //172
				"Molim izvršite proveru potrošačke kartice...", //173
				"Izabrana stavka ne dozvoljava popust", //174
				"Greška prilikom procesiranja transakcije potrošačke kartice", //175
				
				"Transakcija izabranom karticom nije moguća...", //176
				"Transakcija premašuje periodični limit potrošnje", //177
				"Kartica nema dovoljno sredstava, a korisnik nema pravo doplate računa", //178
				"Procesiranje transakcije u toku...", //179
				"Nepoznata kartica",	//180
				"Period upotrebe potrošačke kartice istekao",	//181
				"Potrošačka kartica trenutno je blokirana",	//182
				"Transakcije potrošačke kartice odbijena na serveru",	//183
				"Operativna greška prilikom obrade potrošačke kartice na serveru",	//184
				"BROJ KUPONA:", //185
				
				"***********************************", //186
				"____________________________________", //187
				"IZVEŠTAJ TRANSAKCIJE", //188
				"Račun:", //189
				"Kartica:", //190
				"Doplata:", //191
				"Popust:", //192
				"Transakcija:", //193
				"POTVRDA TRANSAKCIJE (KASIR)", //194
				
				"Kreiranje računa bez plaćanja", //195
				"Povraćaj kaucije", //196
				"Besplatan promotivni račun!", //197
				"Tekući račun je, od strane promotivnog sistema, izabran kao besplatan. Račun se automatski štampa i zatvara kao besplatan promotivni račun.", //198
				"Potrošač ne plaća ovaj račun!", //199
				"BESPLATAN RAČUN", //200
				"Procesiranje promotivnog sistema", //201
				"Storno poslednje stavke", //202
				"PRENOS RAČUNA USPEŠAN", //203
				"Željena količina premašuje maksimalnu količinu!",	//204
				
                "Potvrda količine?", //205
				"Profaktura sadrži količine koje nisu u skladu sa fiskalnim štampačem", //206
                "Korišćenje aplikacije zahteva validnu Albeno licencu", //207
                "Status", //208
                "Provera validnosti licence za korišćenje", //209
                "Show server besplatnog računa uredno obavešten.", //210
                "Greška prilikom obaveštavanja Show server-a besplatnog računa.", //211
                "Tokom kreiranja računa detektovana kritična situacija tanasakcije baze podataka!", //212
                "Da bi se izbegle nepredviđene posledice u podacima računa neophodan je restart vašeg računara.", //213
                "MOLIM NAPUSTITE KASU I ODMAH RESTARTUJTE VAŠ RAČUNAR!!!", //214
				
                "Vreme", //215
				"Postavi", //216
                "ZIMSKO RAČUNANJE VREMENA - Vreme se pomera za jedan sat unazad [-1]", //217
                "LETNJE RAČUNANJE VREMENA - Vreme se pomera za jedan sat unapred [+1]",	//218
				"Postavljanje vremena?", //219
                "Izvršavanje ove operacije je moguće samo JEDNOM u toku kalendarske godine!", //220
                "Korekcija letnje/zimsko vreme", //221
                "Postavljanje vremena u toku...", //222
				"Funkcija nije dostupna!", //223
				"Postavljanje zahteva prethodno urađen Dnevni izveštaj - Z izveštaj", //224
				
                "Wpos Račun", //225
				"Odustajanje od procesiranja računa?", //226
				"Procesiranje računa", //227
				"Neuspešno procesiranje računa", //228
				"Procesiranje računa u toku",	//229
				"Greška prilikom server-klijent sinhronizacije računa", //230
				"Kreiranje računa u toku...", //231
                "Server-klijent sinhronizacija računa u toku",	//232
                "Nedozvoljena Količina Kaucije", //233
                "Provera Kaucije", //234
				
				"Gašenje Vašeg Računara?", //235
				"Kpos Račun", //236
				"Uklanjanje Svih Stavki iz Računa?", //237
				"Kpos Potrošačka Kartica", //238
				"Kpos Kupac", //239
				"Kpos Kupac Reset", //240
				"Reset Kpos Kupca?", //241
				"Anoniman Kupac", //242
                "Neregularan Kod Kartice", //243
				"Kod Poništen", //244
				
				"Provera kartice u toku... ", //245
				"Import", //246
				"Za postavljene uslove ne postoji dokument za import", //247
				"Neregularni Podaci", //248
				"Izbor Dokumenta za Import", //249
				"Obrada Dokumen(a)ta u Toku...", //250
				"Greška Prilikom Obrade Dokumen(a)ta", //251
				"Neregularan Dokument", //252
				"Greška Prilikom Server-Klijent Obrade Dokumenta", //253
				"Import Tekućeg Dokumenta?", //254
				
				"Tekući Dokument Prekoračuje Broj Slobodnih Stavki", //255
				"Nepoznato Stanje Kartice", //256
                "Pregled - Trenutno Stanje Kartice", //257
				"Trenutno Stanje Kartice", //258
				"Obrada Trenutnog Stanja Kartice...", //259
				"", //260 placeholder
				"Iskorištavanje Popusta u Računu?", //261
				"Kumulacija: ", //262
				"Izbor Popusta Računa", //263
				"Molim izvršite izbor popusta ili odustanite od izrade računa...", //264
				
				"Izbor Kumulacionog Popusta?", //265
				"Iznos [bez popusta]:", //266
				"Popust cenovnika:", //267
				"Kumulacioni Popust", //268
				"Vrednosni Popust", //269
				"Kumulacija:", //270
				"Popust:", //271
				"Greška Prilikom Izrade Računa", //272
				"Neophodno Ponovno Kreiranje Računa", //273
				"Neophodan Restart Aplikacije", //274
				
				"Štampa Stanja Kartice?", //275
				"STANJE KUMULIRANOG RABATA", //276
				"Korisnik:", //277
				"Osnovica:", //278
				"Rabat:", //279
				"Iznos Popusta:", //280
				"Kartica:", //281
                "POTVRDA KUMULIRANOG RABATA", //282
				"Ostvaren Rabat:", //283
				"(potpis)", //284
				"Komercijalni Rabat:",	//285

				"Vrednosni Rabat:", //286
				"Kumulirani Rabat:",	//287
				"STORNIRAN", //288
				"sifra", //289
				"kom.rabat", //290
				"kum.rabat", //291
				"Duplikat", //292
                "Kartica nije dozvoljena u vašoj organizacionoj jedinici.", //293
                "Obrada izabrane kartice nije moguća...", //294
				"Potrošačka kartica - Pregled", //295

				"Potrošačka kartica - Pregled, Uplata",	//296
				"Procesiranje uplate na potrošačku karticu?", //297
                "Rok vaznosti potrošačke kartice", //298
                "Mogućnost plaćanja/uplate", //299
                "Trenutno stanje mesečnog prometa", //300
                "Trenutno pripadajući procenat popusta", //301
                "Transakcija uplate uspešna!", //302
                "Štampa Statusa Kartice?", //303
                "TRENUTNI STATUS", //304
                "Ističe:", //305

                "Kreditna:", //306
                "Mesečni promet:", //307
                "Procenat:", //308
                "IZVEŠTAJ UPLATE (KASIR)", //309
                "Uplata:", //310
                "Neuspešno štampanje na štampaču!", //311
                "Ponovni pokušaj štampe?", //312
                "POTVRDA UPLATE", //313
                "Fiskalni štampač nije spreman za rad!", //314
                "Fiskalni štampač signalizira neregularan datum ili vreme!", //315

                "Fiskalni štampač signalizira neregularan displej!", //316
                "Fiskalni štampač neregularno podešen!", //317
                "NAGR.KOD: ", //318
                "Molim unesite šifru potrošačke kartice...", //319
                "Unos Šifre", //320
                "Autorizacija potrošačke kartice putem šifre", //321
                "Raspoloživo:", //322
                "ERROR:322", //323
                "Saldo:", //324
                "Raspoloživo • Uplate", //325

                "Mogućnost Uplate", //326
                "Uplativa:", //327
                "Popust (#%):", //328
                "Neuspešna Priprema/Rezervacija Dokumenta", //329
                "Neuspešno Oslobađanje Rezervisane Porudžbenice", //330
                "Nedozvoljeno prekoračenje iznosa potrebnog za plaćanje", //331
                "Nedozvoljeno prekoračenje maksimalno dozvoljene dužine za plaćanje", //332
                "Greška u inicijalizaciji komunikacije", //333
                "Komandni Timeout\nMoguć problem sa uređajem ili nedostatkom papira.", //334
                "Neisporučen Opis Greške Provider-a", //335

                "Provider Proces (F-Link) Nije Aktivan", //336
                "Greška u inicijalizaciji 'provider' komunikacije", //337
                "Detektovan zaostali sadržaj u radu sa F-Link providerom. Neophodno završiti prethodnu fazu manuelno ili kroz F-Link aplikaciju.", //338
                "Provider nije uspešno kreirao račun. Neophodno završiti prethodnu fazu manuelno ili kroz F-Link aplikaciju.", //339
                "Provider nije uspešno kreirao račun.", //340
                "Dozvoljeno je odustajanje od kreiranja računa (bez posledica).", //341
                "Uklanjanje trenutnih stavki iz računa?", //342
                "Neregularnost prilikom obrade platnog vaučera", //343
                "Kod bon vaučera sadrži neregularnan format/kontrolni broj", //344
                "Kod bon vaučera sadrži nedozvoljene podatke", //345

                "Dozvoljeni period upotrebe (%1) bon vaučera je istekao.", //346
                "Iznos (%1) bon vaučera premašuje trenutno dozvoljeni naplatni iznos.", //347
                "Serijski broj bon vaučera već je unet u listu plaćanja", //348
                "Kritična neregularnost prilikom izrade računa. Neophodno STORNIRATI racun putem F-Link(PGM) providera.", //349
                "Pokušaj štampe odbijen i uspešno uklonjen.\nRačun nije kreiran, i potrebno ga je ponovo kreirati.", //350
                "Popust na Iznos Računa (%1%)", //351
                "AKTIVIRAN POPUST %1%", //352
                "POPUST NA RAČUN", //353
                "Aktiviran Popust:", //354
                "Iznos Popusta:", //355

                "Neregularnost Prilikom Procesiranja Akcionog Cenovnika", //356
                "Trenutno Aktivni Akcioni Popust Zahteva Definisano Plaćanje", //357
                "Da li primeniti akcijski popust?", //358
                "Popust: %1", //359
                "Trenutno Aktivni Akcioni Popust Sadrži Neregularna Podešavanja", //360
                "", //361 placeholder
                "KPOS Dokument Import", //362
                " BARKOD DOKUMENTA", //363
                "VRSTA/BROJ DOKUMENTA", //364
                "Skenirajte ili unesite barkod dokumenta...", //365

                "Izaberite vrstu i unesite broj dokumenta...", //366
                "Neregularan Dokument - Neophodna Kumulacija Stavki", //367
                "Uklanjanje Dokumenta Povlači Uklanjanje Svih Stavki Računa", //368
                "Potvrđena Količina Premašuje Maksimalno Dozvoljenu Količinu", //369
                "Vrsta Plaćanja Import Dokumenta (Virman) Nije Dostupna", //370
                "", //371 placeholder
                "Plaćanje je Podrazumevano (Virman)", //372
                "Import Dokument Podrazumeva Samo Potvrdu Izdavanja Postojećih Stavki.\nDodavanje Drugih Stavki Nije Dozvoljeno.", //373
                "Kreiranje virmana trenutno onemogućeno usled stanja depozita u štampaču.\nNeophodan unos depozita.", //374
                "Neuspešna kontrola broja računa na server.", //375

				"ИЗНОС", //376
                "ПОВРАЋАЈ:", //377
				"SUMA", //378
				"KUSUR", //379
                "Očitavanje količine artikla na vagi?", //380
				"Očitavanje količine... ", //381
                "Neregularno očitavanje količine", //382
				"Neregularno merenje količine artikla", //383
				"Neuspešno očitavanje", //384
				"Očitana količina neprihvatljiva na fiskalnom štampaču", //385

                "Artikal nije predviđen za merenje na vagi", //386
                "Kaucija nije predviđena za merenje na vagi", //387
                "Multiplikovani artikal nije validan za merenje na vagi", //388
                "Vaga signalizira nestabilnost merenja", //389
                "Vaga signalizira negativnu tezinu", //390
                "Vaga signalizira ZERO stanje", //391
                "Komunikacija sa vagom nije u upotrebnom stanju", //392
                "Vaga signalizira UF merenje (ispod granice)", //393
                "Vaga signalizira OF merenje (iznad granice)", //394
				"Vaga signalizira neregularnu količinu", //395

                "Komunikacija sadrži greške", //396
                "Servis Faktura Račun", //397
                "Račun podrazumeva plaćanje(Virman) koje nije aktivirano za upotrebu.", //398
                "Neregularna SQL.sp struktura podataka", //399
                "Prijava rada ima uplaćeni depozit. Nakon odjave depozit nije moguće isplatiti!\nNastavak Odjave?", //400
                "Neuspešna provera stanja prijave rada! Odjava nije moguća.", //401
                "Greška prilikom kontrolnog merenja. ", //402
                "Morate izmeriti skenirani artikal.", //403
                "Molimo da ponovo skenirate i izmerite artikal.", //404
                "Nedozvoljena tezina.", //405

                "Problem u radu sa vagom.", //406
                "Ponovljeno merenje?", //407
                "Predaja pazara?", //408
                "Greška u povezivanju s vagom.", //409
                "Vaga se ne odaziva. ", //410
				"Bez provere", // 411
				"Dodati artikal bez merenja?",  // 412
				"Težina sa etikete: ", // 413
				"Kontrolna težina: ", // 414
				"Razlika: ", // 415
				"Prethodni", // 416
				"Sledeći", // 417
				"Kuponi", // 418
				
				"DA\nKontrolna težina", // 419
				"NE\nTežina sa etikete", // 420
				"Nastaviti sa radom?", // 421
				"Loyalty", // 422
				"Neispravan kod loyalty kupona", // 423
				"Loyalty kupac nije prepoznat", // 424
				"Loyalty kupon nije moguće primeniti", // 425
				"Deaktiviranje loyalty kupca?", // 426
				"Unos loyalty kartice", // 427
                "Odjava loyalty", // 428

				"Neispravan nagradni kupon - barkod već postoji!", // 429
				"Bon za kupovinu", // 430
				"Molimo vas da skenirate bon.", // 431
				"Datum na barkodu nije ispravan.", // 432
				"Rok trajanja artikla je istekao.", // 433
				"Neispravan popust kupon.", // 434
				"Popust kupon se ne može iskoristiti u ovom objektu.", // 435
				"Popust kupon nije aktiviran.", // 436
				"Popust kupon važi samo za određene loyalty kupce.", // 437
				"Popust kupon je već iskorišćen.", // 438
				
				"Popust kupon je već skeniran.", // 439
				"Popust kupon", // 440
				"Ovom kupovinom ste ostvarili", // 441 
				"uštedu od {0} {1}.", // 442
				"Neiskorišćeni popust kuponi:", // 443
				"Obriši", // 444
				"Barkod kuponi neće biti iskorišćeni zbog zadržanog računa.", // 445 
				"Zadržati račun?", // 446
				"Prijava loyalty kupca će biti poništena", // 447
				"Na računu se može iskoristiti samo jedan popust kupon za račun.", // 448
				
				"Kreiranje računa iz profakture trenutno onemogućeno usled stanja depozita u štampaču.\nNeophodan unos depozita.", // 449
				"Lokal", // 450
				"Molimo pozovite podršku i unesite šifru.", // 451
				"Privremeno podešavanje na lokalni režim rada.", // 452
				"Kasa je uspešno podešena.", // 453
				"Neispravna šifra.", // 454
				"Iznos popusta %1", // 455
				
				"Dokument", // 456 
				"Import dokumenta", // 457 // Dokument
				"Broj dokumenta", // 458 // Broj dokumenta
                "Server nije dostupan ili nije konfigurisan.", // 459
				
				"Artikal", // 460
				"Molimo skenirajte artikal za popust", // 461
				"Neispravan artikal", // 462
				"Da li želite da pokušate ponovo?", // 463
				"Izabrani artikal ne pripada grupi artikala na koje se može primeniti popust.", // 464
				"Artikal po izboru", // 465
				"Artikal je već na popustu.", // 466
				"Artikal ne zadovoljava uslov cene", // 467
				"Nedovoljna količina izabranog artikla.", // 468
                "Da li izdajete još jedan loyalty kupon?", // 469
                "Logovanje blagajnika na POS terminal.", // 470
				"Odjava blagajnika sa POS terminala.", // 471
				"Plaćanje na POS terminalu.", // 472
				"Iznos", // 473
				"Prodaja", // 474
				"Prodaja na rate", // 475
				"Kartica - POS terminal", // 476
				"Provucite karticu kroz terminal.", // 477
				"Transakcija neuspešna.", // 478
				"Problem na POS terminalu.", // 479 
				"Broj odobrenja", // 480
				"Broj transakcije", // 481
                "Broj rata", // 482
                "Potvrda transakcije na POS terminalu?", // 483
				"Iznos: %1\nBroj rata: %2", // 484
				"Blagajnik i šifra za POS terminal nisu podešeni. Rad u EFT modu nije moguć.", // 485
                "Logovanje neuspešno. Kasa radi bez EFT moda.", // 486
				"Storniranje transakcije.", // 487
				"Ostali podatci za EFT plaćanje nisu podešeni. Rad u EFT modu nije moguć.", // 488
				"Odjava kasira.", // 489
                "Kupon uz račun", // 490
                "Nuspešna provera korisnika.", // 491
				"N E F I S K A L N I  R A Č U N", // 492


				"         VRAĆENA ROBA         ", // 493
				"Artikal Kol.          Vrednost", // 494
                "------------------------------", // 495
                "UKUPNO:", // 496
                "    POVRAĆAJ NOVCA IZ KASE    ", // 497
				"BI:", // 498
				"Kupac:", // 499
				"LK:", // 500
				"Potpis:", // 501
				"Terminal nedostupan.", // 502
				"Zatvaranje dana na POS terminalu.", // 503
				"Neuspešno zatvaranje dana na POS terminalu.", // 504
				"Dnevni promet:", // 505
				"(plaćen karticom)", // 506
				"Dnevni limit:", // 507
				"Limit po transakciji:", // 508
				"KARTICA NEMA PODATKE. POZOVITE 0800 000 000", // 509
				"IZNOS", // 510
				"POVRACAJ:", // 511
				"Serijski broj", // 512
				"Molimo skenirajte serijski broj", // 513
				"RUČNI POPUST", // 514
				"Kasa", // 515
				"Prijava", // 516
				"Sečenje papira", // 517
				"Plaćanje dozvoljeno samo uz Loyalty karticu", // 518
				"Neregularno plaćanje", // 519
				"Neispravan broj loyalty kartice", // 520
				"AKCIJSKI POPUST", // 521
				"Na računu nema artikala na koje može da se primeni popust.", // 522
				"Na artiklu je zabranjena primena popusta na POS-u.", // 523
				"Za uplatu:", // 524
				"Uplaćeno:", // 525
				"Povraćaj:", // 526
				"Neuspešna inicijalizacija štampača", // 527
				"Izlaz iz kase", // 528
				"Ostvarili ste popust od {0:0.00}%", "na sledećim artiklima u iznosu", "od:",
				"Ukupan iznos popusta {0:#.00} {1}.", // 529
				"NEFISKALNI ISEČAK", //530
		        "DNEVNI IZVEŠTAJ", //531
				"POREZ:", //532 
				"TOTAL:", //533
				"DEPOZIT PLUS", //534
				"DEPOZIT MINUS", //535
				"GOTOVINA:", //536
				"STORNO", //537
				"Nema evidentirane prodaje u zadatom periodu", //538

				"PRESEK STANJA", //539,
				"PERIODIČNI IZVEŠTAJ", //540
				"Jezik nije podržan", //541
				"Ne postoje artikli za primenu popusta", //542
				"Nedovoljan iznos računa", //543
				"Loyalty kupac nije prijavljen", //544
				"Neiskorišćeni popust kuponi", //545
				"Saldo", //546
				"Uplate:", //547
				"MESEČNI LIMIT", //548
				
				"UPLATE", //549
				"USLOVLJENA PRODAJA PO GRUPAMA", //550
				"RASPOLOŽIVO", //551
				"PLAĆANJA", //552
				"Raspoloživo", //553
				"Mes. limit:", //554
				"Rasp. uplate:", //555
				"Rasp. ukupno:", //556
				"Spoljnji loyalty", //557
				"Promo kupon", //558
				
				"Uspešno kreiranje računa nije moguće. Obustavljena obrada dokumenta.", //559
				"Neispravan tip kartice.",//560
				"Partner je blokiran.",//561
				"Ostala dokumenta",//562
				"Izdati bodovi",//563
				"Preostali bodovi: ",//564
				"Gratis artikli",//565
				"Artikal nije predviđen kao GRATIS artikal.",//566
				"Prekoračenje broja dana valute",//567
				"Sve profakture",//568

  				"Prijava zatvorena lokalno, morate otvoriti novu prijavu na serveru!", //569
				"Preostalo vreme za izvršenje plaćanja  ...  ",//570
				"Plaćanje uspešno završeno...zatvaram komunikaciju...",//571
				"Plaćanje uspešno završeno...molim sačekajte...",//572
				"Predvidjeno vreme za plaćanje je isteklo ... komunikacija sa terminalom prekinuta",//573
				"Pritisnite poruku za povratak u program", //574
				"Da li želite da štampate virman?", //575
				"Dokument je prosleđen servisu za štampu", //576
				"Gotovinski račun", //577
				"Štampa putem servisa neuspešna, konfiguracija neodgovarajuća.", //578
				
				"Da li želite da štampate gotovinski račun?", //579
				"Neodgovarajuća konfiguracija servisa za štampu sa kase !!!", //580
				"Štampa putem windows servisa neuspešna", //581
				"Pravno lice", //582
				"Fizičko lice",	//583
				"Ime i prezime", //584 
				"Adresa",  // 585
				"Mesto", //586
				"Komentar", //587
				"<<", //588

				">>", //589
				"Konfiguracija nije dobra, nedostaje podatak u tabeli", //590
				"Podatak nije propisane dužine", //591
				"Da li želite da štampate profakturu?", //592
				"Pretraga profaktura fizičkom licu", //593
				"Broj profakture", //594
				"Ime/prezime", //595
				"Vrste plaćanja", //596
				"Preuzimanje stavki sa dokumenta u toku", //597
				"Izaberite vrstu profakture", //598
                "Izaberite vrstu fakture", //599

                "Greška prilikom automatske instalacije nove verzije kase...",  // 600
                "Konfiguracija vezana za automatsku instalaciju nove verzije nije dobro podešena\n(lokacija sa koje se kopiraju podaci, lokacija na koju se prenose)", // 601
				"Pokretanje automatske instalacije kase", //602
				"Trenutna verzija kase", //603
				"Nova verzija kase", //604
				"POTVRDITE OPERACIJU ZATVARANJEM PORUKE", //605
				"Prekinuta instalacija nove verzije kase", //606
				"POZOVITE ADMINISTRATORA", // 607
				"Neuspela instalacija nove verzije kase", //608
				"Dozvoljeni iznos za povraćaj sa kase", // 609
				"Dozvoljeni iznos za izlaz novca iz kase", // 610
				"Samo artikli sa popustom", // 611
				"Svi artikli", // 612
				"Ovom kupovinom uštedećete: {0} {1}", // 613
				"Pregled računa sa primenjenim popustima", // 614
				"Način plaćanja - virman", // 615
				"Nova verzija kase nije dostupna", // 616
				"Forsirani popust", // 617
				"Lista dozvoljenih procenata popusta", // 618
				"Pregled stavki računa", // 619
				"Izaberite stavku na koju želite da primenite popust", // 620
				"Bez mogućnosti primene"+System.Environment.NewLine, // 621
				"Akcijski artikal", // 622
				"Prekoračen iznos dozvoljenog popusta", // 623
				"Količina", // 624
				"Maksimalna dozvoljena količina", // 625
				"Maksimalni dozvoljeni iznos popusta na stavci", // 626
				"Da li želite primenu popusta na artikal?", // 627
				"Maksimalna količina na zadati procenat popusta: ", // 628
				"Izlaz", // 629
				"Odustani",  // 630
				"Poštovani", // 631

                "Srećan rođendan",
				"Srećna slava",
				"Primite lepe želje od firme",
                "servis internih kartica dostupan", //636
                "servis internih kartica NEDOSTUPAN!!!",
                "servis internih kartica ZAHTEVA DODATNU PROVERU!!!",

                "Greška prilikom otvaranja smene",  // 639
				"Usled neočekivanog prekida kase sledi oporavak poslednjeg računa..." ,
				"br. ", // 641
				"Prijavljena loyalty kartica: ", // 642
				"Barkod popust kuponi:", // 643
				"NAPOMENA: možete nastaviti rad na računu ili stornirati isti", // 644
				"Postoje artikli sa zastitom od kradje", // 645
				"Korišćenje opcije Cenovnik se evidentira!", // 631

				"Aktivacija",  // 648
                "Aktivacija + prijava", // 649
                "Aktivacija kartice neuspešna", // 650
				"Aktivacija kartice uspešna !!!", // 651
                "Kartica još nije aktivirana. Izaberite neku od ponuđenih opcija...", // 652

				"Nakon zatvaranja poruke loyalty kartica ostaće prijavljena.", // 653
				"Nosilac kartice", //654
				"Fiskalna štampa\ndokumenata", //655
				"Onemogućen pristup zadatoj putanji iz konfiguracije",
				"Ne postoji neophodna datoteka za import podataka (DocumentsPos.txt)",
				"Ne postoje podaci za import dokumenata", //659
				"Obrada dokumenata u toku", //660
				
				"Ukupno učitanih dokumenata", //661
				"Ranije odštampanih", //662
				"Ukupno odštampanih", //663
				"Štampanje stavki importovanih dokumenata na fiskalnom štampaču",
				"Da li želite import i štampu stavki dokumenata na fiskalnom štampaču?",
				"GREŠKA PRILIKOM ŠTAMPE IMPORTOVANIH DOKUMENATA. PROVERITE ŠTAMPAČ I POKUŠAJTE PONOVO?\n(opcija NE znači arhiviranje učitane datoteke i povratak u kasu)",
				
				"Lista nedozvoljenih artikala na računu",
				"Storniranje nedozvoljenih artikala u toku...",
				"Greška prilikom storniranja liste nedozvoljenih artikala",
				"Morate ukloniti nedozvoljene artikle iz liste.", // 670
				"Ukloni sve",
				"Obriši tekući artikal",
				"Broj spornih stavki",
				"Aktivacija kartice", // 674
				"Status kartice ne predviđa aktivaciju. Opcija nedostupna.", // 675
				"Replenish", //676
				"Uplate na karticu putem POS terminala", //677
				"Unesite iznos za uplatu na karticu putem POS terminala", //678
				"Maksimalni dozvoljeni iznos:", // 679
				"Ne postoji podešavanje za POS terminal (EFT).\nProverite konfiguraciju kase.", // 680
				"Odustani od Self-Scan računa",
				"Self-Scan",
				"Nepostojeća baza na serveru. Obratite se aministratoru.\n\nServer: {0}\n\nBaza: {1}",
				"Delimična provera", // 684
				"Puna provera",
				"Osveži",
				"Zadati period nije regularan, proverite datume.",
				"Opcije za punu proveru",
				"Kraj pune provere",

				"POPUST NA KASI",
				"Izaberite vrstu popusta",
				"Inicijalni % popusta",
				"Poslovni partner",
				"Unesite broj profakture za pretragu", // 695
				"Pogrešni kontrolni iznos",
				"Navedeni izveštaj je prazan",
				"Vrednost računa mora biti ista ili veća od vrednosti bona",
				"Bon je već iskorišćen",
				"Period primene bona je istekao  ( važi do {0} )", 

				"Neregularnost prilikom obrade platnog bona", // 700
				"Neregularnost prilikom primene platnog bona", // 701
				"Trenutna vrednost računa manja je od minimalno definisane na platnom bonu", // 702
				"Kod:", // 703
				"Tip artikla ne odgovara stavkama koje se nalaze na računu", // 704
				"Tip artikla ne odgovara stavkama koje se nalaze na racunu", // 705
				"Zaštićena cena", // 706
				"Artikal nije predviđen za popust", // 707
				"Ostale usluge", // 708
				"UBP", // 709

				"Brisanje skeniranog naloga", // 710
				"Provera uplatnica", // 711
				"Autorizacija uplatnica", // 712
				"Storno uplatnica", // 713
				"Echo test", // 714
				"UČITAVANJE PODATAKA SA UPLATNICE U TOKU...MOLIM SAČEKAJTE", // 715
				"Tekući nalog", // 716
				"Sve naloge", // 717
				"Brisanje učitanih uplatnica (pre slanja na obradu)...", // 718
				"Storniranje obrađenih naloga...", // 719
				"Nema podataka", // 720
				"Nalog za plaćanje već storniran", // 721
				"IZNOS SA POPUSTOM", // 722
				"Broj računa", // 723
				"Biće urađen automatski depozit izlaz pre predaje pazara/odjave kasira", // 724
				"Razlika između depozita ulaza i izlaza", // 725
				"GREŠKA AUTENTIKACIJE NA SERVERU", // 726
				"GREŠKA U KOMUNIKACIJI SA SERVEROM", // 727
				"Povratna poruka sa servera u nepoznatom formatu", // 728
				"MODEL SKENIRANJA 1 - PARSIRANJE TEKSTA", // 729
				
				"MODEL SKENIRANJA 2 - PUTEM DELIMITERA", // 730
				"Loyalty card info", // 731
				"CARD INFO", // 732
				"Račun za diplomate", // 733
				"Ambasada", // 734
				"Diplomatsko predstavništvo", // 735
				"Automatska raspodela", // 736
				"Prijavite drugu karticu", // 737
				"Plaćanje bodovima", // 738
				"Ostali primaoci uplata", // 739
				
				
				"Sledeća uplatnica", // 740
				"GIFT kartica", //741
				"Uplata iznosa na GIFT karticu", // 742
				"Unesite Broj kartice", // 743
				"Unos iznosa za uplatu", // 744
				"NISTE UNELI IZNOS ZA UPLATU SREDSTAVA NA GIFT KARTICU", // 745
				"ARTIKAL NIJE MOGUĆE UNETI KAO STAVKU NA RAČUN", // 746
				"GIFT KARTICE SE UPLAĆUJU NA ZASEBNOM RAČUNU", //747
				"Brisanje GIFT kartice iz liste nije dozvoljeno", // 748
				"Administrat. zabrana", // 749
				
				"PRETRAGA ZAPOSLENIH\npo kadrovskom broju (ili prezimenu/imenu)", // 750
				"Uspešno su evidentirani Gratis artikli", // 751
				"Eksport stavki u dokument", // 752
				"Eksport", // 753
				"Da li želite da uklonite stavke iz liste?", // 754
				"Slanje podataka na server poreske uprave", // 755
				"Info - da li je SIM karta deo mobilne mreže (GPRS da/ne)", // 756
				"ECHO (Provera komunikacije sa serverom)", // 757
				"Dodatne opcije (SIM, GPRS, server)", // 758
				"Uskladjivanje vremena fiskalnog štampača sa POS", // 759
				
				
				"Uskladjivanje vremena fiskalnog štampača sa POS završeno", // 760
				"Razlika u vremenima izmedju fiskalnog štampača i POS. Uskladiti vremena?", // 761
				"Printer", // 762
				"POS", // 763
				"Neophodan iznos depozita", // 764
				"Datum nije validan.", // 765
				"Prijavite karticu skeniranjem barkoda \n(ili unosom broja telefona)", // 766
				"Lantario kartica", // 767
				"PRIJAVA {0} KARTICE U TOKU...MOLIM SAČEKAJTE", // 768
				"NEISPRAVAN BROJ {0} KARTICE", // 769
				
				"NEISPRAVNA AUTORIZACIJA ZAHTEVA /greška 401/", // 770
				"* INTERNA GREŠKA SERVERA /greška 500/\nPROCES KUPOVINE/NAPLATE SE NASTAVLJA UZ NEMOGUĆNOST ISKORIŠĆENJA BODOVA (NIJE DOSTUPAN SALDO)", // 771
				"* TIMEOUT PREDVIDJEN ZA PRIJAVU KARTICE ISTEKAO /greška 408/\nPROCES KUPOVINE/NAPLATE SE NASTAVLJA UZ NEMOGUĆNOST ISKORIŠĆENJA BODOVA (NIJE DOSTUPAN SALDO)", // 772
				"* SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN /greška 503/", // 773
				"SERVIS ZA PRIJAVU KARTICA NIJE DOSTUPAN", // 774
				"Izdavanje ONLINE vaučera", // 775
				"Poeni", // 776
				"Stanje", // 777
				"Status vaučera biće automatski promenjen kada servis postane dostupan", // 778
				"GREŠKA PRILIKOM ON LINE\nPROMENE STATUSA VAUČERA", // 779
				
				"Dužina skeniranog koda vaučera nije odgovarajuća", // 780
				"Vaučer ima neodgovarajući (neobrađen) status", // 781
				"ISKORIŠĆENJE VAUČERA ONLINE", // 782
				"Neuspelo iskorišćenje vaučera", // 783
				"Vaučer ne postoji!", // 784
				"Vaučer je otkazan", // 785
				"Vaučer nije aktivan", // 786
				"Vaučer je već iskorišćen!", // 787
				"IZDALI STE SVE OSVOJENE VAUČERE:  {0}", // 788
				"BROJ VAUČERA ZA IZDAVANJE:  {0}", // 789
				
				"SKENIRAJTE VAUČER....", // 790
				"GREŠKA PRILIKOM SKENIRANJA VAUČERA....", // 791
				"VAUČER JE AKTIVIRAN", // 792
				"Vaučer je izdao kasir:", // 793
				"Vaučer je izdat na dan:", // 794
				"Vaučer je izdat u objektu:", // 795
				"Iznos:", // 796
				"Važi od:", // 797
				"Važi do:", // 798
				"Serija:", // 799
				"Štampa statusa - LANTARIO KARTICA", // 800
				
				"Proverite status štampača", // 801
				"Korisnik: ", // 802
				"Prethodni poeni: ", // 803
				"Tekući poeni: ", // 804
				"Iskorišćeni poeni: ", // 805
				"Stanje: ", // 806
				"LANTARIO KARTICA  – pregled", // 807
				"Broj LANTARIO kartice", // 808
				"Nosilac kartice (korisnik):", // 809
				"Broj telefona:", // 810
				"Status kartice:", // 811
				"Pregled analitike vaučera", // 812
				"Za preuzimanje:".ToUpper(), // 813
				"Neiskorišćeni:", // 814
				"Iskorišćeni:", // 815
				"LANTARIO", // 816
				"Prijava LANTARIO kartice", // 817
				"Obrada podataka....molim sačekajte", // 818
				"Forsirano zatvaranje otvorenog fiskalnog računa", // 819
				"GREŠKA SERVERA\nUpis bodova odradiće se naknadno", // 820
				"DA LI STE SIGURNI? FISKALNI ŠTAMPAČ ĆE STORNIRATI RAČUN!\n\n(pokretanjem kase stavke će se ponovo učitati)", // 821
				
				"KASA ĆE SE AUTOMATSKI ZATVORITI!", // 822
				"Ukupan broj stavki na računu", // 823
				"Jedinična cena", // 824
				"Cena", // 825
				"QR kod", // 826 
				"2D kod", // 827 
				"Uneta količina", // 828 
				"Artikal je komadni", // 829 
				"Molimo potvrdite unetu količinu", // 830 
				"Unos decimalne količine nije dozvoljen", // 831

				"Bodovi će biti naknadno obračunati", // 832
                "Svi artikli na prodavca", // 833
				"Prodavac", // 834
				"Servis za proveru vaučera nije dostupan", // 835
				"SKENIRANJE", // 836
				"Poreska stopa artikla nije dozvoljena za prodaju", // 837
				"On Line vaučer", // 838
				"Aktivacija iskoriščenog On Line vaučera", // 839
				"Vaučer je aktivan", // 840
				"Datum iskorišćenosti", // 841
				
				"DA LI ŽELITE DA VRATITE STATUS VAUČERA U IZDAT?",  // 842
				"Status vaučera: ISKORIŠĆEN", // 843
				"Vaučer uspešno aktiviran", // 844
				"Servis trenutno nije dostupan. Status vaučera će naknadno biti aktiviran automatski", // 845 
				" - Predloženi broj rata na ovaj iznos: [{0}]", // 846 
				"IZNOS RATE JE MANJI OD DOZVOLJENOG!{0}{0} - Minimalni iznos rate:  {1} {3}{0}{0}{2}", // 847
				"Kreiranje novog računa sa iznosom", // 848
				"Storniranje kompletnog računa", // 849
				"Broj vraćenih stavki", // 850
				"Nema stavki za vraćanje", // 851
				
				"Sniženo rinfuz", // 852
				"Dozvoljeni popust pred istek roka", // 853
				"Primeniti sniženje za količinu", // 854
				"Nema artikala za primenu sniženja", // 855
				"Potvrdi ambalažu", // 856
				"Kauciranje ambalaže", // 857
				"Kauciranje ambalaže nije moguće", // 858
				"Niste uneli količine za kauciranje ambalaže", // 859
				"Sekundarna ambalaža", // 860
				"Da li je kupac doneo ambalažu?", // 861
				
				"Kauciranje ambalaže radi se prilikom naplate računa!", // 862
				"Maksimalna dozvoljena cena artikla", // 863
				"Cena artikla", // 864
				"Prodaja i isplata gotovine", // 865
				"Isplata gotovine", // 866
				"Unos iznosa za isplatu gotovine", // 867
				"Niste uneli iznos za isplatu gotovine", // 868
				"Nedovoljan iznos gotovine u kasi", // 869
				"Iznos gotovine u kasi", // 870
				"Iznos nije u dozvoljenim granicama", // 871
				
				"Potvrdite iznos za isplatu gotovine", // 872
				"Vaučeri", // 873
				"Izdati vaučeri", // 874
				"Da li ste sigurni da nećete da izdate vaučer?", // 875
				"Kasa radi u offline", // 876
				"Nema kontrole statusa vaučera", // 877
				"Obrada importovanog dokumenta na back office-u neuspešna", // 878
				"Unesite broj dokumenta za pretragu", // 879
				"Dokument nije pronađen.", // 880
				"Pronadjeno više dokumenata koji zadovoljavaju uslov pretrage.", // 881
				
				"Import stavki ONLINE dokumenta", // 882
				"Da li želite da markirate dokument kao iskorišćen?", // 883
				"Račun je storniran, total računa je nula.", // 884
				"Stavke na računu će biti uklonjenje iz liste pre importa dokumenta.", // 885
				"Datum važenja sniženja je istekao", // 886
				"Da li želite da učitate još dokumenata?", // 887
				"Izabrani dokument je već učitan", // 888
				"Kusur nije u predviđenim granicama", // 889
				"Iznos kusura", // 890
				"Ručno dodavanje platnih kartica", // 891
				
				"Unos depozita", // 892
				"DOŠLO JE DO PROMENE U KONFIGURACIJI,MOLIMO KONTAKTIRAJTE ADMINISTRATORA:\n\n", // 893
				"Kusur:", // 894
				"Prodajna cena je veća od cene iz cenovnika", // 895
				"DATUM POSLEDNJEG PROMETA", // 896
				"Sken za tren", // 897
				"Sken za tren-Završetak računa", // 898
				"Sken za tren-Odustani", // 899
				"Referentni broj", // 900
				"Period", // 901
				"Štampa kopije", // 902
				"Vrsta plaćanja nije definisana", // 903
				
				"Račun ne sadrži stavke za fiskalizaciju", // 904
				"Važeće poreske stope", // 905
				"Podaci o ESIR-u", // 906
				"Obuka", // 907
				"Verifikacija PIN", // 908
				"Refakcija", // 909
				"Storniranje avansa", // 910
				"Opcija nedostupna", // 911
				"L-PFR status", //912
				"Terminal za platne kartice nije se odazvao",  // 913
				
				"Komunikacija sa terminalom za platne kartice prekinuta",  // 914
				"Transakcija odbijena",  // 915
				"Fiskalizuj avans",  // 916
				"Obrada avansa",  // 917
				"ProfitApp aplikacija",  // 918
				"Skenirajte kod sa mobilne aplikacije",  // 919
				"Unos koda",  // 920
				"ProfitApp",  // 921
				"Velsaren",  // 922
				"Lantario kartica",  // 923
				
				"Upis bodova", // 924
				"Plaćanje bodovima", // 925
				"Povrat nije dozvoljen, ne postoje kompletni podaci profitApp transakcije",  // 926
				"IZNOS PREMAŠUJE TOTAL RAČUNA", // 927
				"PROFITAPP - PLAĆANJE PRIKUPLJENIM BODOVIMA", // 928
				"UNESITE IZNOS ZA PLAĆANJE", // 929
				"IZABERITE JEDNU OD OPCIJA", // 930
				"Poslednja POS transakcija", // 931
				"Poslednja POS transakcija - lista opcija", // 932
				"Izaberite model isečka za štampu", // 933
				
				"Start Life", // 934
				"Učitajte broj kartice - Start life", // 935
				"Potvrda doplate",  // 936
				"Bez doplate", // 937
				"Unesite broj računa - Provera statusa Start life transakcije", // 938
				"SCO kasa klijent", // 939
				"ID Kupca - ručno", // 940
				"Izbor vrste ID kupca", // 941
				"Unesite datum", // 942
                "Show server koji omogućava poklon kupcu uredno obavešten.", // 943
                "Greška prilikom obaveštavanja Show server-a koji omogućava poklon kupcu.", // 944

				"Besplatni poklon za kupca!", // 945
				"Tekući račun je izabran od strane promotivnog sistema.", // 946
				"Kupac je osvojio besplatni poklon!", // 947
				"Penzionerska kartica", //  948
				"Eksterna aplikacija", // 949
				"Gift kartica - izdavanje", // 950
				"Gift kartica aktivirana", // 951
				"Slaganje depozita", // 952
				"Plaćanje cashbackom", // 953
				"Izaberite način prijave korisnika...", // 954

				"Interna kartica",  // 955
				"Status pos terminala", // 956
				"Akcijski artikli ne zadovoljaju uslov dozvoljene količine.", // 957
				"U listi ne postoje artikli za koje važi kupon", // 958
				"ARTIKAL IMA MANJU CENU NA REDOVNOJ AKCIJI", // 959
				"POS terminal - arhiva", // 960
				"Datum transakcije", // 961
				"Štampa kompletne liste", // 962
				"Obeleženu transakciju", // 963
				"Datum zaključka prometa", // 964
				
				"Obeleži akcijski popust", // 965
				"Ukloni akcijski popust", // 966
				"Barkod popust račun", // 967
				"Barkod popust artikal", // 968
				"Etiketa artikla pred istek roka nije odštampana, popust nije dostupan.", // 969
				"Etiketa artikla (sniženje, lom, oštećenje) nije odštampana, popust nije dostupan.", // 970
				"Pauza", // 971
				"Gotovinski račun-pib", // 972
				"Kartica-ceo iznos", // 973
				"UNESITE ŠIFRU ZA NASTAVAK RADA U KASI...", // 974
				
				"Import dokumenta - nepostojeći račun", // 975
				"Povrat po računu na osnovu kreiranog dokumenta", // 976
				"Izaberite vrstu povrata", // 977
				"Povrat po računu na osnovu kreiranog dokumenta iz drugog objekta", // 978
				"Lista raspoloživih objekata", // 979
				"PREGLED POVRATA", // 980
				"Loyalty kartica", // 981
				"Da li želite da nastavite?", // 982
				"Povrat robe sa dokumenta", // 983
				"POVRAT SREDSTAVA NA KARTICU" // 984
			};
            #endregion

            // This is the table Initialize selects for the Macedonian language id. It follows the
            // same position rule as the other two tables. For example, position 0 is "Грешка"
            // here, "Error" in the English table and "Greška" in the Serbian one. As in the other
            // tables, some entries carry {0} or %1 placeholders, and the reading code fills these
            // in. Empty strings still hold their positions, so removing one would shift every
            // later message by one.
            list_MK = new[] 
			{ 
				"Грешка", //0
				"Порака", //1
				"Забележете", //2
				"Потврда", //3 
				"Пријавете се", //4
				"Овластување", //5
				"ДА", //6
				"НЕ", //7 
				"Ве молиме почекајте ...", //8 
				"Albeno Pos -", //9
				"(c) 2005-2019 Albeno. Сите права се задржани.", //10 
				"Идентификација на корисниците во тек", //11
				"Непознат корисник", //12
				"Неовластена вредност на компанијата", //13 
				"Непозната каса", //14
				"Корисникот нема дозвола за работа", //15
				"Неуспешна регистрација на  корисничка апликација", //16 
				"Идентификацијата е неуспешна", //17
				"Оневозможен успешен старт", //18
				"Несоодветна конфигурација", //19 
				"Грешка при иницирање на сериска комуникација",//20 
				"Иницијализација на фискалниот принтер за време на ...", //21
				"Разликата во даночната стапка на артиклот и фискалниот печатач", //22 
				"", //23
				"Неуспешно отстранување на заостанат документ за фискален печатач", //24
				"Грешка во комуницирањето со фискален печатач", //25
                "Откриен нефискализиран фискален принтер", //26
				"Фискалниот печатач е недостапен", //27 
                "Откриен несоодветен  фирмвер на фискален печатач", //28 
                "Откриен несоодветен фискален печатач", //29 
                "Детектирана недостиг на хартија на фискален печатач\nВЕ МОЛАМ ЗАМЕНЕТЕ ЈА ХАРТИЈАТА ПРЕД ОДГОВОРOТ", //30 
				"Фискалниот печатач не ја изврши потребната команда", //31 
                "Неуспешно извршување на дејствието на фискален принтер", //32 
				"Овластувањето на корисникот е во тек", //33
				"Овластувањето е неуспешно", //34
				"Корисникот нема дозвола да ја изврши избраната акција", //35
				"Крај", //36
				"Назад", //37 
				"Креирај", //38 
				"Изберете",//39
				"Сторно",//40
				"Листа",//41
				"Друго", //42 
				"Артикли", //43
				"Кауција", //44
				"Ценовник", //45 
				"Фиока", //46 
				"Плаќање",//47
				"Меџу Збир",//48
				"Пари",//49 
				"Колекција", //50 
				"Задржана сметка", //51
				"Пазар", //52 
				"Извештаи",//53 
                "Сторно сметка",//54
				"Изберете го посакуваниот извештај од фискалниот печатач",//55
				"Внесете ги потребните информации",//56 
				"Пресек - X извештај",//57 
				"Дневен извештај - З извештај",//58 
				"Извештаи за продадени стоки во текот на денот",//59 
				"Програмирани извештаи за производи",//60 
				"Дијагностички извештај",//61 
				"Периодичен извештај за продажба",//62 
				"Креирање извештаи во тек ...",//63 
				"Не успеа да се креира извештаи",//64 
				"Креирање на извештаи ?",//65 
				"Пребараување на артикли",//66 
				"Пребарување кауција", //67 
				"Пребарување во тек", //68 
				"Пребарувањето не успеа", //69 
				"Не е пронајдена никаква ставка што го задоволува условот", //70 
                "Постои нецелосна сметка", //71
                "Акцијата не е дозволена", //72
                "Крај на работата на корисникот ?", //73
                "Продажба на артиклот не е можно", //74
                "Непознат артикал", //75
                "нерегуларна цена на артиклот", //76
                "Неправилната даночна стапка на артиклот", //77 
				"Неуспешна подготовка на фискалниот  артикал", //78 
                "Неправилен баркод на артиклот", //79
                "Неправилни податоци за артиклот", //80
                "Неправилно количество на артиклот", //81
				"Бројот на достигнатите ставки кои можат да се процесираат правилно на фискален печатач", //82
				"Неуспешен внес во базата на податоци", //83
				"Недостаток е отстранет?", //84
				"Неуспешна подготовка на сметката за фискален печатач", //85
				"Неуспешно печататење на сметка на фискален печатач", //86
				"Успешно креирање на сметка не е можно", //87
				"Креирање на сметка?", //88
				"Плаќањето не е потребно", //89 
				"Во готово", //90
				"Платежна картичка", //91
				"Граѓански чек", //92
				"Избриши", //93
				"Износот на плаќањето не е во дозволените граници",	//94
				"Износот на безготовински парични плаќања е поголем од моментално дозволеното", //95
				"Статус", //96
				"Синхронизација на артикли за фискален принтер", //97 
				
				"Подготвувата се за крајот на денот во тек ...", //98
				"Крајот на денот е успешно завршен",//99
				"Крајот на денот не е целосно успешен", //100
				"Крај на денот и создавање на извештај ?", //101
				"Крај на денот не е дозволено", //102
				"Постојат непријавени регистрации на корисници", //103
				"Моментална листа на непријавени регистрирани корисници", //104
				"Крајот на денот е неуспешен", //105
				"Затворањето на пријава на корисникот не е целосно успешно", //106

				"Пренос на податоци на сервер ...", //107
				"Грешка при пренесување на податоци на серверот", //108
				"Грешка при синхронизирање на артикли", //109
				
				"Предавање на пазарот и затворање на апликацијата на корисникот", //110
				"Колекции", //111
				"Износот на колекцијата не е во дозволените граници", //112
				"Колекцијата беше успешно вратена во фискален принтер", //113
				"Колекцијата не беше успешно отплатена во фискален принтер", //114

                "СПИСОК НА КАУЦИИ",	//115
				"      БЛАГАЈНАТА   Е   СЛОБОДНА      ", //116
				"     БЛАГАЈНАТА НЕ Е ВО ФУНКЦИЈА     ",	//117
				"БРОЈ НА ИЗНОС НА СТАВКИ", //118
				"Сторно", //119
				"       Сите ставки сторнирани       ", //120
				"Неправилната вредност на артиклот",	//121
				"Податоци за производот", //122
				"Количински попусти", //123
				"Враќање на стоки", //124
				"Информациите за сметката не се достапни", //125
				"Фактурата не содржи ставки за враќање", //126
                "Враќање на стоки не е можно",	//127
				"Недостатокот на пари во фискалниот печатач", //128
				"Ресетирај", //129
				"Избриши", //130
				"Касиер", //131
				"Сметка", //132
				"Пребарување сметка", //133
				
				"Депозитот беше успешно вратен во фискален принтер", //134
				"Депозитот не беше успешно вратен во фискален принтер", //135
				"Датум на почеток", //136
				"Крајниот датум", //137
				"Нерегулаrni параметри", //138
				"Ограничување на ставки на фискалниот печатар", //139
				"Ограничување на на вредноста на сметка на фисклниот печатар", //140
				"Бројот на ваучери кои треба да се издадат на купувачот", //141
				"Попуст", //142
                "Попуст на сите ставки на сметката", //143
				"Пребарување на  деловни партнери", //144
				
				"Број на денови на валутата", //145
				"Вирман", //146
				"Подготовка на профактура", //147
				"Креирање на вирман ?", //148
				"Грешка при процесирањето на серверот", //149
				"Документот на серверот не постои", //150
				"Документот на серверот не е правилно конфигуриран",	//151
				"Неуспешно   креирање документ на серверот", //152
				"Конфигурацијата не поддржува операции со централен сервер", //153
				"Профактура", //154

				"Креирање на профактура?", //155
				"Пребарување на профактура на сервер ...", //156
				"Листа на профактури", //157
				"Грешка при подготовка на сервер-клиент на профактура", //158
				"Потрошувачка карта",	//159
				"Ве молиме да регистрирате потрошувачка картичка ...",	//160
                "Грешка при идентификување на картичка", //161
				"Неправилни податоци за картички", //162
				"Грешка при обработката на картичката", //163
				"Оперативна грешка", //164

				"Серверот за потрошувачки картички не е достапен", //165
				"Проверка на потрошувачката картичка за време на ...", //166
				"Носител на картичка", //167
				"Корисник на потрошувачка картичка", //168
				"Оргиналниот износ на сметката", //169
				"Износ на сметка за плаќање", //170
				"Износ за доплата", //172
				"Проверете ја картичката на потрошувачот ...", //173
				"Избраната ставка не дозволува попуст", //174
				"Грешка при обработката на трансакцијата со картичка", //175
				
				"Трансакцијата со избраната картичка не е можна ...", //176
				"Трансакцијата го надминува периодичното ограничување на потрошувачката", //177
				"Картичката нема доволно средства а корисникот нема право да ја доплати сметката", //178
				"Обработка на трансакција во тек ...", //179
				"Непозната картичка",	//180
				"Периодот на употреба на потрошувачката картичка истекол",	//181
				"Потрошувачката картичка е моментално блокирана",	//182
				"Трансакциите на картичките за корисници одбиени на серверот",	//183
				"Оперативна грешка при процесирањето на потрошувачка картичка на сервер",	//184
				"БРОЈ НА КУПОНИ:", //185
				
				"***********************************", //186
				"____________________________________", //187
				"ИЗВЕШТАЈ ЗА ТРАНСАКЦИИ", //188
				"Сметка:", //189
				"Картичка: ", //190
				"Доплата:", //191
				"Попуст:", //192
				"Трансакција:", //193
				"ПОТВРДА НА ТРАНСАКЦИИ (КАСИР)", //194
				
				"Креирање на сметка без плаќање", //195
				"Враќање на кауција", //196
				"Бесплатна промотивна сметка!", //197
				"Тековната сметка беше избрана од промотивниот систем како бесплатен. Сметката автоматски се печати и се затвора како бесплатна промотивна сметка.", //198
				"Потрошувачот не ја плаќа оваа сметка!", //199
				"БЕСПЛАТНА СМЕТКА", //200
				"Обработка на промотивниот систем", //201
				"Сторно на последната ставка", //202
				"Успешен пренос на сметка", //203
				"Посакуваната количина ја надминува максималната количина!",	//204
				
                "Потврдете ја количината?", //205
				"Профактурата содржи количини кои се некомпатибилни со фискален принтер", //206
                "Употребата на апликација бара важечка лиценца за Pelrovel", //207
                "Статус", //208
                "Проверка на лиценцата за користење", //209
                "Покажи го серверот на бесплатната сметка правилно известена.", //210
                "Грешка во објавувањето на бесплатната сметка на Show server.", //211
                "За време на креирањето на сметката откриената критична состојба  на базата на податоци !", //212
                "За да избегнете непредвидени последици во информациите за вашата сметка треба да го рестартирате компјутерот.", //213
                "ВЕ МОЛИМЕ НАПУШТЕТЕ ЈА КАСАТА ВЕДНАШ И РЕСТАРТИРАЈТЕ ГО КОМПЈУТЕРОТ", //214
				
                "Време", //215
				"Постави", //216
                "ЗИМСКО ПРЕСМЕТУВАЊЕ НА ВРЕМЕТО - Времето се движи за еден час наназад [-1]", //217
                "ЛЕТНО ПРЕСМЕТУВАЊЕ НА ВРЕМЕТО - Времето се движи за еден час напред [+1]",	//218
				"Поставување време ?", //219
                "Извршувањето на оваа операција е можно само ЕДНАШ за време на календарската година!", //220
                "Корекција летно / зимско време", //221
                "Поставување на времето во тек ...", //222
				"Функцијата не е достапна!", //223
				"Повторно барање за претходно направен Дневен извештај - З известување", //224
				
                "Wpos Smetka", //225
				"Престанок на процесирање на сметката ?", //226
				"Обработка на сметка", //227
				"Неуспешна обработка на сметка", //228
				"Процесирање  на сметката е во тек",	//229
				"Грешка при сервер-клиент синхронизација на сметка", //230
				"Креирање сметка е во тек ...", //231
                "С сервер-клиент  синхронизација на сметки во тек",	//232
                "Недозволено количество на кауција", //233
                "Проверка на кауција", //234
				
				"Исклучување на вашиот компјутер?", //235
				"Kpos сметка", //236
				"Отстранување на сите ставки од сметка?", //237
				"Кпос Потрошувачка картичка", //238
				"Кпос Купувач", //239
				"Кпос Купувач Ресетирај", //240
				"Ресетирај КПО Купувач?", //241
				"Анонимен купувач", //242
                "Нерегуларна шифра на картичка", //243
				"Поништен код", //244
				
				"Проверка на картичката е во тек ...", //245
				"Увоз", //246
				"За поставените услови нема документ за увоз", //247
				"Нерегуларни податоци", //248
				"Избор на документ за увоз", //249
				"Обработката на документ(и)  е во Тек...", //250
				"Грешка при обработката на документ (и)", //251
				"Нерегуларен документ", //252
				"Грешка при процесирање на серверот-клиент документ", //253
				"Увоз на тековниот документ?", //254
				
				"Тековниот документ го надминува бројот на слободни ставки", //255
				"Непознат статус на картичка", //256
                "Преглед -  моментална состојба на картица",	//257
				"Моментална состојба на картица", //258
				"Обработка  на моменталната состојба на картица...", //259
				"", //260 placeholder
				"Користење на попуст во сметка ?", //261
				"Кумулација :", //262
				"Избор на попуст на сметка", //263
				"Ве молиме да направите попуст или да го откажете креирањето на вашата сметка ...", //264
				
				"Избор на кумулативен попуст?", //265
				"Износ [без попуст]:", //266
				"Попустна цена:", //267
				"Кумулативен попуст", //268
				"Вредност попуст", //269
				"Кумулација:", //270
				"Попуст:", //271
				"Грешка При креирање на сметка", //272
				"Потребна враќање на сметката", //273
				"Неопходен рестарт на апликацијата", //274
				
				"Печатење на состојба на картица?", //275
				"СОСТОЈБА НА AКУМУЛИРАН РАБАТ", //276
				"Корисник: ", //277
				"Основица:", //278
				"Рабат:", //279
				"Износ на попуст:", //280
				"Картичка: ", //281
                "ПОТВРДУВАЊЕ НА AКУМУЛИРАН РАБАТ", //282
				"Остварен Рабат:", //283
				"(потпис)", //284
				"Комерцијален Рабат:",	//285

				"Вредносен Рабат:", //286
				"Кумулативен Рабат:",	//287
				"СТОРНИРАН", //288
				"код", //289
				"kom.rabat", //290
				"kum.rabat", //291
				"Дупликат", //292
                "Картицата не е дозволена во вашата организациона единица.", //293
                "Обработката на избраната картичка не е можна ...", //294
				"Потрошувачка картичка - Преглед", //295

				"Потрошувачка картичка - Преглед плаќање",	//296
				"Обработка на исплата на потрошувачка картичка ?", //297
                "Важноста на потрошувачката картичка", //298
                "Можност за плаќање / уплати", //299
                "Моментална состојба на месечен промет", //300
                "Моментален  процент на  попуст", //301
                "Платежната трансакција е успешна!", //302
                "Статус на картичката за печатење ?", //303
                "ТЕКОВНИ СТАТУС", //304
                "Истекува:", //305

                "Кредитна:", //306
                "Месечен промет:", //307
                "Процент:", //308
                "ИЗВЕШТАЈ ЗА ПЛАЌАЊЕ (КАСИР)", //309
                "Плаќање:", //310
                "Неуспешно печатење на печатачот!", //311
                "Повторен обид за  печатење ?", //312
                "ПОТВРДА НА УПЛАТА", //313
                "Фискалниот печатач не е подготвен за работа!", //314
                "Фискалниот печатач сигнализира неправилен датум или време!", //315

                "Фискалниот печатач сигнализира неправилен екран!", //316
                "Фискален печатач нерегуларно  прилагоден!", //317
                "NAGR.KOD :", //318
                "Внесете шифра на картичка на потрошувачот ...", //319
                "Внесување на Кодот", //320
                "Овластување на потрошувачка картичка преку лозинка", //321
                "Достапно:", //322
                "ГРЕШКА: 322", //323
                "Состојба", //324
                "Достапни • Плаќања", //325

                "можност за плаќање", //326
                "Се плаќа:", //327
                "Попуст (#%):", //328
                "Неуспешна приптема / резервација на документите", //329
                "Неуспешно ослободување на резервирани налози", //330
                "Недозволено надминување на износот потребен за плаќање", //331
                "Недозволено надминување на максимално дозволената должина на плаќање", //332
                "Грешка при иницијализирање на комуникацијата", //333
                "Истек на команда\nМожен  проблем со уредот или недостатокот на хартија.", //334
                "Неуспешен Опис на грешките на провајдерот", //335

                "Процес на провајдер (F-Link) не е активен", //336
                "Грешка при иницијализирање на комуникацијата со 'провајдерот'", //337
                "Детектирана заостаната  содржина при работа со F-Link провајдер. Неопходно е рачно да ја завршите претходната фаза или преку апликацијата F-Link.", //338
                "Провајдерот не ja креирал сметката  успешно. Неопходно е рачно да ја завршите претходната фаза или преку апликацијата F-Link.", //339
                "Провајдерот не ја креирал успешно сметката.", //340
                "Дозволено е да се откаже од создавање на сметка (без последици).", //341
                "Отстранување на тековните ставки од вашата сметка ?", //342
                "Нерегуларност при обработка на ваучер за плаќање", //343
                "Купонот со ваучер содржи нерегулиран формат / контролен број", //344
                "Купонот со ваучер содржи нелегални информации", //345

                "Дозволениот  период на користење (%1) на ваучерот  е истечен.", //346
                "Износот (%1) од купонот за ваучери го  надминува износот за плаќање.", //347
                "Серискиот број на купонот ваучер веќе е ИСКОРИСТЕН", //348
                "Критична неправилност при креирање на сметка. Неопходно да се сторнира сметката преку F-Link (PGM) провајдер.", //349
                "Обидот за печатење е отфрлен и успешно отстранет.\nСметката  не е  креирана и треба да се ре-креира.", //350
                "Попуст на износ на сметка (%1%)", //351
                "АКТИВЕН ПОПУСТ %1%", //352
                "ПОПУСТ НА СМЕТКА", //353
                "Активиран попуст:", //354
                "Износ на попуст:", //355

                "Нерегуларност во процесот на обработка на Акциската цена", //356
                "Моменталниот  активни Акциски попуст бара  дефинирано плаќање", //357
                "Дали да се примени попуст за акција ?", //358
                "Попуст: %1", //359
                "Моменталниот  активен акциски попуст содржи неуредни подесувања", //360
                "", //361 placeholder
                "КПОС документ Увоз", //362
                "БАРКОД ДОКУМЕНТА", //363
                "ТИП / БРОЈ НА ДОКУМЕНТ", //364
                "Скенирај или внеси баркод на документ ...", //365

                "Изберете го типот и внесете го бројот на документот ...", //366
                "Неправилен документ - неопходен збир на ставки", //367
                "Отстранување на  документот повлекува и отстранување на сите ставки во сметката", //368
                "Потврдената количина ја  надминува максималниот дозволената количина", //369
                "Видот за плаќање на Документ за увоз  не е достапен", //370
                "", //371 placeholder
                "Плаќањето е стандардно (Virman)", //372
                "Увозен документ подразбира  само потврдување на постоечките ставки.\nДодавање  на други ставки  не е дозволено.", //373
                "Креирањето на вирман моментално е оневозможено поради статусот на депозитот во печатачот.\nНеопходен внес на  депозит.", //374
                "Не успешна  контрола на  бројот на сметки на серверот.", //375

				"износ", //376
                "ВРАЌАЊЕ:", //377
				"СУМА", //378
				"КУСУР", //379
                "Читање на количина на артикал за вага ?", //380
				"Читање на количината ...", //381
                "Неправилно читање на количината", //382
				"Неправилно мерење на количината на производот", //383
				"Неуспешно читање", //384
				"Вчитаната количина  е неприфатливо за фискалниот принтер", //385

                "артиклот не е наменет  за мерење на вага", //386
                "Кауција не е предвидена  да се мери на вага", //387
                "Мултипликован артикал не е валиден за мерење на вагата", //388
                "Вагата  сигнализира нестабилноста при мерењето", //389
                "Вагата сигнализира негативна тежина", //390
                "Вагата   сигнализира состојба нула", //391
                "Комуникацијата со вагата не е во ред", //392
                "Вагата  сигнализира UF мерење (под границата)", //393
                "Вагата  сигнализира мерење над границата", //394
				"Вагата  сигнализира неправилна количина", //395

                "Комуникацијата содржи грешки", //396
                "Сметка/Фактура за  услуги", //397
                "Сметката подразбира плаќање (Virman) кое не е активирано за употреба.", //398
                "Неправилна SQL.SP структура на податоци", //399
                "Апликацијата има уплатен депозит. По откажувањето депозитот не може да се плати! \nПродолжи Одјава?", //400
                "Не успеав да го проверам статусот на вашата регистрација на работа! Одјавата  не е можна.", //401
                "Грешка при контролното мерење. ", //402
                "Мора да се измери скенираниот артикал", //403
                "Ве молиме скенирајте повторно и измерете го артиклот", //404
                "Недозволена тежина.", //405

                "Проблем во  работењето со вага.", //406
                "Повторно мерење ?", //407
                "Предавање на пазарот?", //408
                "Грешка при поврзување со вага.", //409
                "Вагата  не реагира. ", //410
				"Без проверка", // 411
				"Да се додаде артикал без мерење?",  // 412
				"Тежина од етикетата :", // 413
				"Контролна тежина :", // 414
				"Разлика :", // 415
				"Претходно", // 416
				"Следно", // 417
				"Купони", // 418
				
				"ДА\nКонтролна тежина", // 419
				"НЕ\nTежина од  од етикетата", // 420
				"Продолжи да работиш?", // 421
				"Лојалност", // 422
				"Невалиден код за купони за лојалност", // 423
				"Клиентот за лојалност не е познат", // 424
				"Купонот за лојалност не може да се примени", // 425
				"Деактивирање на лојален потрошувач ?", // 426
				"Внесување на картичка за лојалност", // 427
                "Одјавете се од лојалност", // 428

				"Невалиден купон за награда - баркод веќе постои!", // 429
				"Бон ваучер", // 430
				"Ве молиме скенирајте го ваучерот.", // 431
				"Датумот на баркод е неважечки.", // 432
				"Рокот на траење на артиклот е истечен.", // 433
				"Неважечки купон за  попуст.", // 434
				"Купонот за  попуст  не може да се користи на овој објект.", // 435
				"Купонот за попустот  не е активиран.", // 436
				"Купонот за попуст  важи само за одредени лојални купувачи .", // 437
				"Купонот за  попуст веќе искористен.", // 438
				
				"Купонот за попуст веќе е скениран.", // 439
				"Купон за попуст", // 440
				"Со ова пазарување сте оствариле заштеда од", // 441 
				"заштеда од {0} {1}.", // 442
				"Неискористени купони за попуст:", // 443
				"Избриши", // 444
				"Купоните со баркод нема да се користат поради задржаната сметка.", // 445 
				"Задржи сметка ?", // 446
				"Лојалноста на купувачот ќе биде откажана", // 447
				"На  сметката може да се користи само еден купон за попуст.", // 448
				
				"Креирање  на сметка од профактура моментално е оневозможено поради состојбата на депозитот во печатачот.\nНема депозит.", // 449
				"Локал", // 450
				"Ве молиме јавете се на поддршка и внесете го кодот.", // 451
				"Привремено е поставен  локален режим на работа", // 452
				"Касата  е успешно подесена.", // 453
				"Неправилен код.", // 454
				"Попуст %1", // 455
				
				"Документ", // 456 
				"Увозен документ", // 457 // Dokument
				"Број на документ", // 458 // Broj dokumenta
                "Серверот не е достапен или не е конфигуриран.", // 459
				
				"Артикал", // 460
				"Ве молиме скенирајте го артиклот на попуст", // 461
				"Неисправен артикал", // 462
				"Дали сакате да пробате повторно?", // 463
				"Избраниот артикал не припаѓа на групата артикли на кои може да се примени попуст.", // 464
				"Артикал  по избор", // 465
				"Артиклот  е веќе на попуст.", // 466
				"Артиклот  не одговара на цената", // 467
				"Недоволно количество на одбраниот артикал.", // 468
                "Дали издавате уште еден купон за лојалност ?", // 469
                "Пријавување на благајник  на  POS терминалот.", // 470
				"Одјава на благајник од POS терминалот.", // 471
				"Плаќање на POS терминалот.", // 472
				"Износ", // 473
				"Продажба", // 474
				"Продажба на рати", // 475
				"Картичка - POS терминал", // 476
				"Повлечете  ја картичката на  терминалот.", // 477
				"Трансакцијата е неуспешна.", // 478
				"Проблем на POS терминал.", // 479 
				"Број на одобрување", // 480
				"Бројот на трансакцијата", // 481
                "Број на рати", // 482
                "Потврди трансакција на POS терминал?", // 483
				"Износ: %1\nБрој на рати: %2", // 484
				"Касиерот и шифрата на  POS терминалот не се подесени. Работењето во EFT режим не е можно.", // 485
                "Пријавувањето не успеа. Касата  работи без EFT режим.", // 486
				"Сторнирање на трансакција.", // 487
				"Други податоци за плаќањата EFT не се поставени. Работењето во EFT режим не е можно.", // 488
				"одјава на касиерка", // 489
                "Купон  со  сметката", // 490
                "Неуспешна корисничка верификација.", // 491
				"НЕФИСКАЛНА СМЕТКА", // 492


				"         ВРАТЕНА РОБА         ", // 493
				"Артикал Кол.          Вредност", // 494
                "------------------------------", // 495
                "ВКУПНО:", // 496
                "ВРАЌАЊЕ НА ПАРИ ОД КАСА", // 497
				"БИ:", // 498
				"Купувачот:", // 499
				"LK:", // 500
				"Потпис:", // 501
				"Терминал недостапен.", // 502
				"Затворете го денот на POS терминалот.", // 503
				"Неуспешно  затворање на ден на POS терминалот.", // 504
				"Дневен промет:", // 505
				"(платени со картичка)", // 506
				"Дневни лимити:", // 507
				"Ограничување по трансакција:", // 508
				"КАРТИЧКА НЕМА  ПОДАТОЦИ. ПОВИК 08xx 3xx 3xx", // 509
				"ИЗНОС", // 510
				"ПОВРАТ", // 511
				"Сериски број", // 512
				"Ве молиме скенирајте го серискиот број", // 513
				"РАЧЕН ПОПУСТ", // 514
				"Каса", // 515
				"Пријавете се", // 516
				"Сечење хартија", // 517
				"Плаќањето е дозволено само со Лојална картица", // 518
				"Неправилно плаќање", // 519
				"Невалиден број на лојална картичка", // 520
				"АКЦИСКИ ПОПУСТ", // 521
				"Не постојат ставки на сметката за кои може да се примени попуст.", // 522
				"За артиклот употребата на попусти на POS е забранета.", // 523
				"За плаќање:", // 524 
                "Платени: ", // 525
				"Поврат", // 526
				"Неуспешна иницијализација на  печатачот", // 527
				"Излези од каса", // 528
				"Остваривте  попуст од {0:0.00}%", "на следните артикли во износ", "од:",
				"Вкупниот износ на попуст {0:#.00} {1}.", // 529
				"НЕФИСКАЛЕН ДЕЛ", //530
		        "ДНЕВЕН ИЗВЕШТАЈ", //531
				"ДАНОК:", //532 
				"ВКУПНО:", //533
				"ДЕПОЗИТ ПЛУС", //534
				"ДЕПОЗИТ МИНУС", //535
				"ГОТОВИНА:", //536
				"Сторно", //537
				"Во наведениот период нема евидентирана продажба", //538

				"ТЕКОВНА СОСТОЈБА", //539,
				"Периодичен извештај", //540
				"Јазикот не е поддржан", //541
				"Нема артикли за примена на попусти", //542
				"Недоволен износ на сметката", //543
				"Купувачот на лојалност не е регистриран", //544
				"Неискористени купони за попуст", //545
				"Состојба", //546
				"Плаќања:", //547
				"МЕСЕЧЕН  ЛИМИТ", //548
				
				"УПЛАТА.", //549
				"Потврда за продажба по групи", //550
				"ДОСТАПНИ", //551
				"ПЛАЌАЊА", //552
				"Достапно", //553
				"Mes. граница:", //554
				"Расп.уплати:", //555
				"Расп. вкупно:", //556
				"Надворешна лојалност", //557
				"Промо купон", //558
				
				"Успешно создавање на сметка не е можно. Обработката на документот е оневозможена", //559
				"Неисправен тип на картичка.",//560
				"Партнер е блокиран.",//561
				"Други документи",//562
				"издадени бодови",//563
				"Преостанати бодови :",//564
				"Гратис артикли",//565
				"Артиклот  не е предвиден  како  ГРАТИС артикал.",//566
				"Надминување на  бројот на денови на плаќање",//567
				"Сите профактури",//568

  				"Најавата  е затворена локално мора да отворите нова најава на серверот!", //569
				"Преостанато време за плаќање ...",//570
				"Плаќањето е завршено успешно ... Јас ја затворам комуникацијата ...",//571
				"Плаќањето е успешно завршено ... ве молиме почекајте ...",//572
				"Планираното време за плаќање истече ... комуникацијата со терминираниот терминал",//573
				"Притиснете ја пораката за да се вратите во програмата", //574
				"Дали сакате да печатите вирман ?", //575
				"Документот беше препратен до печатот", //576
				"Готовинска сметка", //577
				"Печатењето преку услугата е неуспешно конфигурацијата е несоодветна.", //578
				
				"Дали сакате да отпечатите готовинска сметка ?", //579
				"Несоодветна конфигурација за принт  од каса !!!", //580
				"Печатењето преку сервисот за Windows е неуспешно", //581
				"Правно лице", //582
				"Физичко лице",	//583
				"Име и презиме", //584 
				"Адреса",  // 585
				"Град", //586
				"Коментар", //587
				"<<", //588

				">>", //589
				"Конфигурацијата не е добра недостасуваат податоци во табелата", //590
				"Податоците не се со пропишана  должина", //591
				"Дали сакате да испечатите профактура?", //592
				"Пребарување про фактура за физичко лице", //593
				"Број на профактура", //594
				"Име / презиме", //595
				"Видови на плаќања", //596
				"Преземање ставки од документ во тек", //597
				"Изберете тип профактура", //598
                "Изберете тип на фактура", //599

                "Грешка при автоматско инсталирање на нова верзија на каса ...",  // 600
                "Конфигурацијата поврзана со автоматската инсталација на новата верзија не е добро дефинирана\n(локацијата од која се копираат податоците локацијата на која се пренесува)", // 601
				"Започнување на автоматска инсталација на каса", //602
				"Тековна верзија на каса", //603
				"Нова верзија на каса", //604
				"Потврди операцијата со затворање на пораката", //605
				"Прекината инсталација на нова верзија на каса", //606
				"ПОВИКАЈТЕ АДМИНИСТРАТОР", // 607
				"Неуспешна инсталација на нова верзија на каса", //608
				"Дозволен износ за враќање од каса", // 609
				"Дозволен износ за повлекување готовина од каса", // 610
				"Само артикли на попуст", // 611
				"Сите артикли", // 612
				"Со оваа набавка ќе заштедите: {0} {1}", // 613
				"Преглед на сметки  со применливи попусти", // 614
				"Начин на плаќање - virman", // 615
				"Нова верзија на Cashbox не е достапна", // 616
				"Принуден попуст", // 617
				"Листа на дозволени попусти", // 618
				"Преглед на ставките на сметката", // 619
				"Изберете ја ставката на која сакате да го примените попустот", // 620
				"Без можност за користење на"+System.Environment.NewLine, // 621
				"Акциски артикал", // 622
				"Пречекорен износ на дозволен попуст", // 623
				"Количина", // 624
				"Максимално дозволено количество", // 625
				"Максимален дозволен износ на попуст на ставка", // 626
				"Дали сакате да се примени попуст на производ ?", // 627
				"Максимален износ по даден процентуален попуст:", // 628
				"Излез", // 629
				"Откажи",  // 630
				"Почитувани", // 631

                "Среќен роденден",
				"Среќна слава",
				"Примете  убави желби од фирмата",
                "Сервисот за внатрешни  картички е достапен", //636
                "Сервисот за внатрешни  картички е НЕДОСТАПЕН",
                "сервис на внатрешни картички БАРА ДОПОЛНИТЕЛНА ПРОВЕРКА !!!",

                "Грешка при отворањето на смената",  // 639
				"Поради неочекуван прекин на фискалната сметка следи поврат  на последната сметка ..." ,
				"бр. ", // 641
				"Пријавени картички за лојалност :", // 642
				"Баркод на купони со попуст :", // 643
				"ЗАБЕЛЕШКА: Може да продолжите да работите на сметката или да ја откажете // ЗАБЕЛЕШКА: Ако вашата сметка е успешно завршена можете да ја откажете\nво спротивно продолжете да работите на истата.", // 644
				"Постојат артикли со заштита од кражба", // 645
				"Користење на опцијата Ценовник е снимен!", // 631

				"Активирање",  // 648
                "Активирање + пријава", // 649
                "Активирањето на картичката е неуспешно", // 650
				"Активацијата на картичката е успешна !!!", // 651
                "Картичката сè уште не е активирана. Изберете една од понудените опции ...", // 652

				"По затворањето на пораката картичката за лојалност ќе биде регистрирана.", // 653
				"Носител на картичка", //654
				"Фискално печатење\nдокументи", //655
				"Оневозможен пристап до наведената патека од конфигурацијата",
				"Не постои потребната датотека за влез на податоци (DocumentsPos.txt)",
				"Нема податоци за влез на документи", //659
				"Обработка на документи во тек", //660
				
				"Вкупно внесени документи", //661
				"Претходно печатени", //662
				"Вкупно печатени", //663
				"Печатење ставки од импортирани документи на фискален печатач",
				"Дали сакате  да печатите документи на  фискален печатач ?",
				"ГРЕШКА СО  ПРИНТАЊЕ НА  ДОКУМЕНТИТЕ. ПРОВЕРЕТЕ ГО ПРИНТЕРОТ И ОБИДЕТЕ СЕ ПОВТОРНО?\n(опцијата НЕ значи архивирање на  вчитаната датотека и враќање во каса)",
				
				"Листа на забранети артикли  на сметката",
				"Сторнирање на забранети артикли во тек..",
				"Грешка при сторнирање на листа со забранети артикли",
				"Мора да ги отстраните забранетите артикли од листата.", // 670
				"Отстрани ги сите",
				"Избриши тековен артикал",
				"Број на спорни ставки",
				"Активација на картичката", // 674
				"Статусот на картичката не предвидува активирање. Опцијата недостапна.", // 675
				"Пополни", //676
				"Плаќање со  картички преку POS терминали", //677
				"Внесете го износот за упплата на картичката преку POS терминалот", //678
				"Максимален износ:", // 679
				"Нема подесување за POS терминал (EFT).\nВе молиме проверете ја конфигурацијата на касата.", // 680
				"Откажи од  за само-скенирање на сметката",
				"Само-скенирање",
				"Непостоечки сервер на бази на податоци. Ве молиме контактирајте со администраторот.\n\nСервер: {0}\n\nБасе: {1}",
				"Делумна проверка", // 684
				"Целосна проверка",
				"Освежи",
				"Дадениот  период не е регуларен, проверете ги датумите.",
				"Опции за целосна проверка",
				"Крај на целосната проверка",

				"ПОПУСТ  НА КАСИ",
				"Изберете тип попуст",
				"Почетниот% попуст",
				"Бизнис партнер",
				"Внесете го бројот на профактурата за проверка", // 695
				"Грешен  контролен износ",
				"Овој извештај е празен",
				"Вредноста на сметката мора да биде иста или повисока од вредноста на ваучерот",
				"Ваучерот веќе е искористен",
				"Периодот на важност на ваучерот  е истечен (важи до {0})", 

				"Нерегуларност во обработката на ваучерот за плаќање", // 700
				"Нерегуларност во примената на ваучер за плаќање", // 701
				"Сегашната вредност на сметката е помала од минимумот дефиниран во ваучерот за плаќање", // 702
				"Код:", // 703
				"Типот на артиклот  не се совпаѓа со ставките  на сметката", // 704
				"Типот на артиклот не се совпаѓа со ставките на сметката", // 705
				"Заштитена цена", // 706
				"Артиклот не е наменет за попуст", // 707
				"Други услуги", // 708
				"UBP", // 709

				"Избришете скенирана сметка", // 710
				"Проверка на уплатница", // 711
				"Авторизацијана уплатница", // 712
				"Сторно уплатница", // 713
				"Ехо тест", // 714
				"ВЧИТУВАЊЕ  НА ПОДАТОЦИ ОД ПЛАЌАЊА  ВО ТЕК ... ВЕ МОЛИМЕ  ПОЧЕКАЈТЕ", // 715
				"Тековен налог", // 716
				"Сите налози", // 717
				"Бришење на вчитани уплатници (пред да поднесете на обработка) ...", // 718
				"Сторнирање на обработени налози..", // 719
				"Нема податоци", // 720
				"Налогот за плаќање веќе е откажан", // 721
				"ИЗНОС СО ПОПУСТ", // 722
				"Број на сметка", // 723
				"Ќе се направи автоматски депозит пред предавање на готовина/одјава на касиерка", // 724
				"Разликата помеѓу депозитот на влез и излез", // 725
				"ГРЕШКА АВТОРИЗАЦИЈА НА СЕРВЕР", // 726
				"ГРЕШКА ВО КОМУНИКАЦИЈА СО СЕРВЕР", // 727
				"Порака од сервер во непознат формат", // 728
				"МОДЕЛ ЗА СКЕНИРАЊЕ 1 - ПАРСИРАЊЕ НА ТЕКСТОТ", // 729
				
				"МОДЕЛ ЗА СКЕНИРАЊЕ 2 - ДЕЛИМИТЕР", // 730
				"Информации за картичка за лојалност", // 731
				"КАРТА ИНФО", // 732
				"Сметка за дипломати", // 733
				"Амбасада", // 734
				"Дипломатско представништво", // 735
				"Автоматска дистрибуција", // 736
				"Пријавите друга картичка", // 737
				"Плаќање со поени", // 738
				"Други приматели на уплати", // 739
				
				"Следна уплатница", // 740
				"GIFT картичка", //741
				"Плаќање на износот на GIFT картичката", // 742
				"Внесете го бројот на картичката", // 743
				"Внесување на износот за плаќање", // 744
				"НЕ СТЕ ВНЕЛЕ ИЗНОС ЗА ПЛАЌАЊЕ НА ГИФТ КАРТИЧКА ", // 745
				"АРТИКЛОТ НЕ МОЖЕ ДА СЕ ВНЕСЕ КАКО СТАВКА НА СМЕТКАТА", // 746
				"ГИФТ  КАРТИЧКИ се плаќаат  на ПОСЕБНИ сметки", // 747
				"Бришењето на GIFT картичка од листа не е дозволено", // 748
				"Администратор. забрана", // 749
				
				"ПРЕБАРУВАЊЕ НА ВРАБОТЕНИТЕ\nпо персонален  (или презиме / име)", // 750
				"Успешно регистрирани Гратис артикли", // 751
				"Експорт ставки во документ", // 752
				"Експорт", // 753
				"Дали сакате да ги отстраните ставки од листа?", // 754
				"Испраќање на податоци до серверот за даночна администрација", // 755
				"Информации - дали SIM картичката е дел од мобилната мрежа (GPRS да/не)", // 756
				"ECHO (Проверка на комуникацијата со серверот)", // 757
				"Дополнителни опции (SIM, GPRS, серверот)", // 758
				"Временска синхронизација на фискалниот печатач со ПОС", // 759
				
				"Временска синхронизација на фискалниот печатач со ПОС е успешно завршена", // 760
				"Разлика  на времето помеѓу печатачот и ПОС. Дали сакате да го синхронизирате времето на печатачот со ПОС?", // 761
				"Печатач", // 762
				"ПOC", // 763
				"Неопходен износ на  депозит", // 764
				"Датум не е валиден.", // 765
				"Скенирајте број ВЕРО картичке \n(или унесите број телефона)", // 766
				"ВЕРО КАРТИЧКА", // 767
				"Пријава веро картичке {0}...Ве молам почекајте", // 768
				"Невалиден број на картичка {0}", // 769
				
				"Невалидно овластување барања /error 401/", // 770
				"* Внатрешна грешка на серверот /error 500/\nБодови биће подоцно запишани на вашата картичка.", // 771
				"* Timeout наменет за пријава на картичка e истечен /error 408/\nБодови биће подоцно запишани на вашата картичка.", // 772
				"* Сервисот за пријавување на картичка не е достапен /error 503/", // 773
				"Сервисот за пријавување на картичка не е достапен", // 774
				"Издавање на ON-LINE ваучер", // 775
				"Поени", // 776
				"Состојба", // 777
				"ПРЕДУПРЕДУВАЊЕ: ПОТОА ИСКОРИСТЕН ВАУЧЕР МОЖДА НЕМА ДА БИДЕ МОЖНО ДОКОЛКУ СЕ ИНТЕРВЕНТНО НЕ ИЗМЕНИ СТАТУС ВО БАЗАТА", // 778
				"ГРЕШКА ЗА ВРЕМЕ ON LINE\nПРОМЕНА НА СТАТУС ВАУЧЕРА", // 779
				
				"Неточна должина на ваучер", // 780
				"Ваучерот има неостварен статус", // 781
				"УПОТРЕБА НА ВАУЧЕР ONLINE", // 782
				"Не беше успешно користење на ваучери", // 783
				"Ваучерот не постои!", // 784
				"Ваучерот е откажан", // 785
				"Ваучерот е неактивен", // 786
				"Ваучер е веќе искористен!", // 787
				"СТЕ ГИ ИЗДАЛЕ СИТЕ СОБЕРЕНИ ВАУЧЕРИ:  {0}", // 788
				"БРОЈОТ НА ВАУЧЕР ЗА ИЗДАВАЊЕ:  {0}", // 789
				
				"СКЕНИРАЈТЕ ГО ВАУЧЕР....", // 790
				"ГРЕШКА ПРИ СКЕНИРАЊЕ НА ВАУЧЕР....", // 791
				"ВАУЧЕР Е АКТИВЕН", // 792
				"Ваучер го издаде:", // 793
				"Ваучер издаден на ден:", // 794
				"Ваучер издаден во објект:", // 795
				"Износ:", // 796
				"Важи од:", // 797
				"Важи до:", // 798
				"Серија:", // 799
				"Печатење на статус - ВЕРО КАРТИЧКА", // 800
				
				"Проверите го статус на печатачот", // 801
				"Корисник: ", // 802
				"Претходни поени: ", // 803
				"Тековни поени: ", // 804
				"Искористени поени: ", // 805
				"Состојба: ", // 806
				"ВЕРО КАРТИЧКА  – преглед", // 807
				"Број на ВЕРО картичка", // 808
				"Носител на картичка (корисник):", // 809
				"Телефонски број:", // 810
				"Статус на картичка:", // 811
				"Преглед на аналитика ваучера", // 812
				"За преземање:".ToUpper(), // 813
				"Неискористени:", // 814
				"Искористени:", // 815
				"ВЕРО", // 816
				"Пријава веро картичке", // 817
				"Обработка на податоци...Ве молам почекајте", // 818
				"Фиксирано затворање на отворена фискална сметка", // 819
				"Грешка на серверот\nБодови биће подоцно запишани на вашата картичка.", // 820
				"Програмата ќе се обиде да ја затвори фискалната сметка.\n\nако се открие проблем, касата автоматски ќе се регулира", // 821
				
				"", // 822
				"Вкупниот број на ставки во сметката", // 823
				"Единечна цена", // 824
				"Цена", // 825
				"QR код", // 826 
				"2D код", // 827 
				"Внесена количина", // 828 
				"Ставка е парче", // 829 
				"Ве молиме потврдете го внесениот износ", // 830 
				"Децималниот внес не е дозволен", // 831

				"Бодови биће подоцно запишани на вашата картичка", // 832
                "Сите артикли на продавачот", // 833
				"Продавач", // 834
				"Сервисот за проверка на ваучери не е достапен", // 835
				"СКЕНИРАЊЕ", // 836
				"Даночна стапка на артиклот не е дозволена", // 837
				"Online ваучер", // 838
				"Aктивирање на искористен ваучер", // 839
				"Ваучерот е активен", // 840
				"Датум на употреба", // 841
				
				"ДАЛИ САКАТЕ ДА ГО ВРАТИТЕ СТАТУСОТ НА ВАУЧЕР У ПРЕДАДЕН",  // 842
				"Статус на ваучер: ИСКОРИСТЕН", // 843
				"Ваучер успешно активиран", // 844
				"Услуга во моментот не е достапна. Статусот на ваучер ќе се активира автоматски", // 845 
				" - Predloženi broj rata na ovaj iznos: [{0}]", // 846 
				"IZNOS RATE JE MANJI OD DOZVOLJENOG!{0}{0} - Minimalni iznos rate:  {1} {3}{0}{0}{2}", // 847
				"Создавање нова сметка со износот", // 848
				"Сторно на целосна сметка број", // 849
				"Број на вратени ставки", // 850
				"Нема ставки за враќање", // 851
				
				"Sniženo rinfuz", // 852
				"Dozvoljeni popust pred istek roka", // 853
				"Primeniti sniženje za količinu", // 854
				"Nema artikala za primenu sniženja", // 855
				"Potvrdi ambalažu", // 856
				"Kauciranje ambalaže", // 857
				"Kauciranje ambalaže nije moguće", // 858
				"Niste uneli količine za kauciranje ambalaže", // 859
				"Sekundarna ambalaža", // 860
				"Da li je kupac doneo ambalažu?", // 861
				
				"Kauciranje ambalaže radi se prilikom naplate računa!", // 862
				"Maksimalna dozvoljena cena artikla", // 863
				"Cena artikla", // 864
				"Prodaja i isplata gotovine", // 865
				"Isplata gotovine", // 866
				"Unos iznosa za isplatu gotovine", // 867
				"Niste uneli iznos za isplatu gotovine", // 868
				"Nedovoljan iznos gotovine u kasi", // 869
				"Iznos gotovine u kasi", // 870
				"Iznos nije u dozvoljenim granicama", // 871
				
				"Potvrdite iznos za isplatu gotovine", // 872
				"Ваучери", // 873
				"Издадени ваучери", // 874
				"Da li ste sigurni da nećete da izdate vaučer?", // 875
				"Сервис за проверка ваучера е офлајн", // 876
				"Нема контрола на статусот на ваучер", // 877
				"Не успеа да се обработи увезениот документ во back office", // 878
				"Внесете го бројот на документот за пребарување", // 879
				"Документот не е пронајден.", // 880
				"Пронајдени се повеќе документи кои ги исполнуваат критериумите за пребарување.", // 881
				
				"Внесете ги предметите на ONLINE документот", // 882
				"Дали сакате да го обележите документот како што се користи?", // 883
				"Сторнирана сметка, вкупна сметка нула.", // 884
				"Предметите на сметката ќе бидат отстранети од списокот пред импорт на документот.", // 885
				"Датумот на попуст истече", // 886
				"Дали сакате да вчитате повеќе документи?", // 887
				"Избраниот документ е веќе вчитан", // 888
				"Промената не е во пропишаните граници", // 889
				"Износ на промена", // 890
				"Ručno dodavanje platnih kartica", // 891
				
				"Unos depozita", // 892
				"DOŠLO JE DO PROMENE U KONFIGURACIJI,MOLIMO KONTAKTIRAJTE ADMINISTRATORA:\n\n", // 893
				"Kusur:", // 894
				"Prodajna cena je veća od cene iz cenovnika", // 895
				"DATUM POSLEDNJEG PROMETA", // 896
				"Sken za tren", // 897
				"Sken za tren-Završetak računa", // 898
				"Sken za tren-Odustani", // 899
				"Referentni broj", // 900
				"Period", // 901
				"Štampa kopije", // 902
				"Vrsta plaćanja nije definisana", // 903
				
				"Račun ne sadrži stavke za fiskalizaciju", // 904
				"Važeće poreske stope", // 905
				"Podaci o ESIR-u", // 906
				"Obuka", // 907
				"Verifikacija PIN", // 908
				"Refakcija", // 909
				"Storniranje avansa", // 910
				"Opcija nedostupna", // 911
				"L-PFR status", //912
				"Terminal za platne kartice nije se odazvao",  // 913
				
				"Komunikacija sa terminalom za platne kartice prekinuta",  // 914
				"Transakcija odbijena",  // 915
				"Fiskalizuj avans",  // 916
				"Obrada avansa",  // 917
				"ProfitApp aplikacija",  // 918
				"Skenirajte kod sa mobilne aplikacije",  // 919
				"Unos koda",  // 920
				"ProfitApp",  // 921
				"Velsaren",  // 922
				"Lantario kartica",  // 923
				
				"Upis bodova", // 924
				"Plaćanje bodovima", // 925
				"Povrat nije dozvoljen, ne postoje kompletni podaci profitApp transakcije",  // 926
				"IZNOS PREMAŠUJE TOTAL RAČUNA", // 927
				"PROFITAPP - PLAĆANJE PRIKUPLJENIM BODOVIMA", // 928
				"UNESITE IZNOS ZA PLAĆANJE", // 929
				"IZABERITE JEDNU OD OPCIJA", // 930
				"Poslednja POS transakcija", // 931
				"Poslednja POS transakcija - lista opcija", // 932
				"Izaberite model isečka za štampu", // 933
				
				"Start Life", // 934
				"Učitajte broj kartice - Start life", // 935
				"Potvrda doplate",  // 936
				"Bez doplate", // 937
				"Unesite broj računa - Provera statusa Start life transakcije", // 938
				"SCO kasa klijent", // 939
				"ID Kupca - ručno", // 940
				"Izbor vrste ID kupca", // 941
				"Unesite datum", // 942
                "Show server koji omogućava poklon kupcu uredno obavešten.", // 943
                "Greška prilikom obaveštavanja Show server-a koji omogućava poklon kupcu.", // 944

				"Besplatni poklon za kupca!", // 945
				"Tekući račun je izabran od strane promotivnog sistema.", // 946
				"Kupac je osvojio besplatni poklon!", // 947
				"Penzionerska kartica", //  948
				"Eksterna aplikacija", // 949
				"Gift kartica - izdavanje", // 950
				"Gift kartica aktivirana", // 951
				"Slaganje depozita", // 952
				"Plaćanje cashbackom", // 953
				"Izaberite način prijave korisnika...", // 954

				"Interna kartica",  // 955
				"Status pos terminala", // 956
				"Akcijski artikli ne zadovoljaju uslov dozvoljene količine.", // 957
				"U listi ne postoje artikli za koje važi kupon", // 958
				"ARTIKAL IMA MANJU CENU NA REDOVNOJ AKCIJI", // 959
				"POS terminal - arhiva", // 960
				"Datum transakcije", // 961
				"Štampa kompletne liste", // 962
				"Obeleženu transakciju", // 963
				"Datum zaključka prometa", // 964
				
				"Obeleži akcijski popust", // 965
				"Ukloni akcijski popust", // 966
				"Barkod popust račun", // 967
				"Barkod popust artikal", // 968
				"Etiketa artikla pred istek roka nije odštampana, popust nije dostupan.", // 969
				"Etiketa artikla (sniženje, lom, oštećenje) nije odštampana, popust nije dostupan.", // 970
				"Pauza", // 971
				"Gotovinski račun-pib", // 972
				"Kartica-ceo iznos", // 973
				"UNESITE ŠIFRU ZA NASTAVAK RADA U KASI...", // 974
				
				"Import dokumenta - nepostojeći račun", // 975
				"Povrat po računu na osnovu kreiranog dokumenta", // 976
				"Izaberite vrstu povrata", // 977
				"Povrat po računu na osnovu kreiranog dokumenta iz drugog objekta", // 978
				"Lista raspoloživih objekata", // 979
				"PREGLED POVRATA", // 980
				"Loyalty kartica", // 981
				"Da li želite da nastavite?", // 982
				"Povrat robe sa dokumenta", // 983
				"POVRAT SREDSTAVA NA KARTICU" // 984
			};

			// This sets the default language until Initialize runs with a recognised id. For
			// example, reading Strings.List[0] with no Initialize call returns "Greška". This step
			// has to come after the three arrays are built, because it stores a reference to one
			// of them.
			list= list4;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The getter returns the active array itself, not a copy. Writing an element through it
        /// therefore changes that text for every later reader of the same table. A caller that
        /// stores the returned array keeps the language that was active at that moment. If
        /// Initialize later switches to another table, the stored array does not follow.
        /// </summary>
        public static string[] List
        {
            // Often this is the first access to the type, so the first lookup also pays for
            // building all three tables in the static constructor.
            get { return list; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This picks the active table from an integer that is compared with the int values of
        /// Formats.Languages members. The method returns nothing and does not tell the caller
        /// whether the id was recognised. It can be called any number of times, and each call only
        /// moves one reference. For example, Initialize((int)Formats.Languages.English) makes the
        /// field point to the English table, and List[7] then returns "No". A later call with the
        /// Serbian id makes the same index return "NE".
        /// </summary>
        public static void Initialize(int languageId)
        {
            // The branches are tried in order: Serbian first, then English, then Macedonian, and
            // the first match wins. An id that matches none of them, such as an unrelated number,
            // falls through all three. In that case the field keeps its previous value: the
            // Serbian default or the table chosen by an earlier call.
            if( languageId == (int)Formats.Languages.Serbian )
                list = list4;
            else if( languageId == (int)Formats.Languages.English )
                list = list1;
            else if( languageId == (int)Formats.Languages.Macedonian )
                list = list_MK;

        }

        #endregion

        #region Fields

        /// <summary>
        /// This is the active table that List returns. It is not readonly because Initialize
        /// reassigns it. The static constructor, before it finishes, and Initialize only ever set
        /// it to one of the three arrays below.
        /// </summary>
        private static string[] list;
        /// <summary>
        /// This is the English table. Because the field is readonly, the reference cannot be
        /// reassigned after the static constructor. Its elements are still writable through the
        /// array that List returns.
        /// </summary>
        private static readonly string[] list1;
        /// <summary>
        /// This is the Serbian table and the starting value of the active field. It is readonly in
        /// the same sense as the English table: the reference is fixed, but the array contents can
        /// be changed.
        /// </summary>
        private static readonly string[] list4;
        /// <summary>
        /// This is the Macedonian table. Initialize selects it only for the Macedonian language id.
        /// It is readonly in the same sense as the other two tables.
        /// </summary>
        private static readonly string[] list_MK;
        #endregion
    }
}
