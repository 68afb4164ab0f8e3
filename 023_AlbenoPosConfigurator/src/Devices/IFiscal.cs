namespace Albeno.Pos.Configurator.Devices {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// A fiscal printer as the configurator drives it: detection, tax rates, PLU records, non-fiscal
    /// documents, X/Z reports and the clock. Each call answers null on success or the Errors met.
    /// </summary>
    internal interface IFiscal {
        Errors Detects(Fiscals.Detects detects);
        Errors Document(Fiscals.Opens opens, StringCollection buffer);
        Errors Record(Int32 ptr);
        Errors Record(Int32 start, Int32 end);
        Errors Record(Fiscals.Record record, Boolean names);
        Errors Record(Fiscals.Record record);
        Errors Record(Fiscals.Records records);
        Errors Record(ref List<Object> records, Byte id, String content);
        Errors Report(Boolean all);
        Errors ReportX(Boolean partial);
        Errors ReportZ();
        Errors SetTime();
        Errors Start(Serials.Port port);
        Errors Status();
        void Stop();
        Errors Tariffs(Fiscals.Tariffs tariffs);
        Errors Time(ref DateTime date);

        Boolean Bit3 { get; }
        Boolean Error { get; }
        Boolean ErrorModule { get; }
        Boolean Fiscalized { get; }
        Boolean HasDocument { get; }
        Boolean HasReceipt { get; }
        Boolean NoSetup { get; }
        Boolean Started { get; }
    }
}
