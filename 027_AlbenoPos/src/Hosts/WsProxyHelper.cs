/*
 * Packs DataSets and lists of DataTables into gzip-compressed XML with embedded schema for
 * transfer through the web service proxy, and unpacks the replies. Because the schema is written
 * with WriteSchema, ReadXml with ReadSchema restores the column types. The reply decoders treat
 * the first table as a status table: they strip it from the result and report its PoslataGreska
 * text and RetValue through ref parameters. Failures while compressing or decompressing are caught
 * and reported through the Greska text rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// EpSignalAgent - WsProxyHelper
    /// </summary>
    public class WsProxyHelper
    {
        public Byte[] Compress_ListaTabela(List<DataTable> ListaTabela, ref string Greska)
        {
            Greska = string.Empty;
            Byte[] pkompresovan = null;
            DataTable ZaKompresovanje = null;
            try
            {
                DataSet SetZaKompresovanje = new DataSet();

                // Each table is copied before being added, because a DataTable can belong to only
                // one DataSet. The copies are renamed T_0, T_1 and so on, so the original table
                // names are not kept in the output.
                for (int n = ListaTabela.Count, i = 0; i < n; i++)
                {
                    ZaKompresovanje = ListaTabela[i].Copy();
                    ZaKompresovanje.TableName = "T_" + i;
                    SetZaKompresovanje.Tables.Add(ZaKompresovanje);
                }

                MemoryStream stream = new MemoryStream();
                GZipStream zip = new GZipStream(stream, CompressionMode.Compress);
                SetZaKompresovanje.WriteXml(zip, XmlWriteMode.WriteSchema);
                // The gzip stream must be closed before ToArray so that its final block and footer
                // are written; MemoryStream.ToArray still works after the stream is closed.
                zip.Close();
                pkompresovan = stream.ToArray();
                stream.Close();
            }
            catch (Exception ex)
            {
                // On any failure the result is null and Greska holds the exception message.
                pkompresovan = null;
                Greska = ex.Message;
            }
            return pkompresovan;
        }

        public List<DataTable> Decompress_ListaTabela(byte[] data, ref string Greska)
        {
			List<DataTable> ListaTabela = new List<DataTable>();
            Greska = string.Empty;
            try
            {
                MemoryStream stream = new MemoryStream(data);
                GZipStream zip = new GZipStream(stream, CompressionMode.Decompress);
                DataSet setZaKompresovanje = new DataSet();
                setZaKompresovanje.ReadXml(zip, XmlReadMode.ReadSchema);
                zip.Close();
                stream.Close();

                for (int n = setZaKompresovanje.Tables.Count, i = 0; i < n; i++)
                {
                    // The returned tables still belong to the decoded DataSet, so a caller that
                    // adds them to another DataSet must copy or remove them first.
                    ListaTabela.Add(setZaKompresovanje.Tables[i]);
                }
            }
            catch (Exception ex)
            {
                // A failure returns an empty list rather than null, with the message in Greska.
                ListaTabela = new List<DataTable>();
                Greska = ex.Message;
            }
            return ListaTabela;
        }

        public DataSetErrorInfo Decompress_DataSetErrorInfo(byte[] data, ref string Greska, ref string GreskaIzvrsenjaProcedure, ref int RetValueProcedure)
        {
            DataSetErrorInfo SetPodataka = new DataSetErrorInfo();
            // The ref outputs are reset first, so a caller sees empty strings and 0 unless the
            // reply sets them.
            GreskaIzvrsenjaProcedure = string.Empty;
            RetValueProcedure = 0;
            Greska = string.Empty;
            try
            {
                MemoryStream stream = new MemoryStream(data);
                GZipStream zip = new GZipStream(stream, CompressionMode.Decompress);
                SetPodataka.ReadXml(zip, XmlReadMode.ReadSchema);
                zip.Close();
                stream.Close();
            }
            catch (Exception ex)
            {
                // On a failed read the partly filled set is replaced by an empty one, which skips
                // the status table handling below.
                SetPodataka = new DataSetErrorInfo();
                Greska = ex.Message;
            }

            // Ubacujemo info o iznimkama u  ishodu izvrsenja poziva metode ( Scalar , NonQuery, DataSet)
            if (SetPodataka != null && SetPodataka.Tables.Count > 0)
            {
                // For example, a reply holding the status table and T_0 comes back as a set
                // holding only T_0. PoslataGreska and RetValue from the status table's first row
                // go into the ref outputs, and a missing column or an unparsable RetValue just
                // leaves the reset default.
                DataTable DTOdgovor = SetPodataka.Tables[0];
                try
                {
                    // Uklanjamo info tabelu o detaljima izvrsenja
                    SetPodataka.Tables.Remove(DTOdgovor);
                }
                catch { }

                // PoslataGreska
                try
                {
                    GreskaIzvrsenjaProcedure = DTOdgovor.Rows[0]["PoslataGreska"].ToString();
                }
                catch { }

                // RetValue
                try
                {
                    RetValueProcedure = int.Parse(DTOdgovor.Rows[0]["RetValue"].ToString());
                }
                catch { }
            }
            return SetPodataka;
        }

        public DataSet Decompress_DataSet(byte[] data, ref string Greska, ref string GreskaIzvrsenjaProcedure, ref int RetValueProcedure)
        {
            DataSet SetPodataka = new DataSet();
            GreskaIzvrsenjaProcedure = string.Empty;
            RetValueProcedure = 0;
            Greska = string.Empty;
            try
            {
                MemoryStream stream = new MemoryStream(data);
                GZipStream zip = new GZipStream(stream, CompressionMode.Decompress);
                SetPodataka.ReadXml(zip, XmlReadMode.ReadSchema);
                zip.Close();
                stream.Close();
            }
            catch (Exception ex)
            {
                SetPodataka = new DataSet();
                Greska = ex.Message;
            }

            if (SetPodataka != null && SetPodataka.Tables.Count > 0)
            {
                // Same status table handling as in Decompress_DataSetErrorInfo, applied to a plain
                // DataSet.
                DataTable DTOdgovor = SetPodataka.Tables[0];
                try
                {
                    SetPodataka.Tables.Remove(DTOdgovor);
                }
                catch { }

                // PoslataGreska
                try
                {
                    GreskaIzvrsenjaProcedure = DTOdgovor.Rows[0]["PoslataGreska"].ToString();
                }
                catch { }

                // RetValue
                try
                {
                    RetValueProcedure = int.Parse(DTOdgovor.Rows[0]["RetValue"].ToString());
                }
                catch { }
            }
            return SetPodataka;
        }

        public Byte[] Compress_DataSet(DataSet SetZaKompresovanje, ref string Greska)
        {
            Greska = string.Empty;
            Byte[] pkompresovan = null;
            try
            {
                MemoryStream stream = new MemoryStream();
                GZipStream zip = new GZipStream(stream, CompressionMode.Compress);
                // The set is written as given, with no status table added.
                SetZaKompresovanje.WriteXml(zip, XmlWriteMode.WriteSchema);
                zip.Close();
                pkompresovan = stream.ToArray();
                stream.Close();
            }
            catch (Exception ex)
            {
                pkompresovan = null;
                Greska = ex.Message;
            }
            return pkompresovan;
        }
        public bool Decompress_SamoTabelaGreska(byte[] data, ref string Greska, ref string GreskaIzvrsenjaProcedure, ref int RetValueProcedure)
        {
            DataSet SetPodataka = new DataSet();
            GreskaIzvrsenjaProcedure = string.Empty;
            RetValueProcedure = 0;
            Greska = string.Empty;
            try
            {
                MemoryStream stream = new MemoryStream(data);
                GZipStream zip = new GZipStream(stream, CompressionMode.Decompress);

                DataSet dsDetaljiIzvrsenjaFunkcije = new DataSet();

                SetPodataka.ReadXml(zip, XmlReadMode.ReadSchema);
                zip.Close();
                stream.Close();
            }
            catch (Exception ex)
            {
                SetPodataka = new DataSet();
                Greska = ex.Message;
            }

            if (SetPodataka != null && SetPodataka.Tables.Count > 0)
            {
                DataTable DTOdgovor = SetPodataka.Tables[0];
                try
                {
                    SetPodataka.Tables.Remove(DTOdgovor);
                }
                catch { }

                // PoslataGreska
                try
                {
                    GreskaIzvrsenjaProcedure = DTOdgovor.Rows[0]["PoslataGreska"].ToString();
                }
                catch { }

                // RetValue
                try
                {
                    RetValueProcedure = int.Parse(DTOdgovor.Rows[0]["RetValue"].ToString());
                }
                catch { }
            }
            // Only the procedure error text decides the result, so this is also true when
            // decompression itself failed; Greska has to be checked separately.
            return (GreskaIzvrsenjaProcedure == string.Empty);
        }

        public object Decompress_Scalar(byte[] data, ref string Greska)
        {
            object rezultujuceVrednost = null;
            DataSet SetPodataka = new DataSet();
            Greska = string.Empty;
            try
            {
                MemoryStream stream = new MemoryStream(data);
                GZipStream zip = new GZipStream(stream, CompressionMode.Decompress);
                DataSet dsDetaljiIzvrsenjaFunkcije = new DataSet();

                SetPodataka.ReadXml(zip, XmlReadMode.ReadSchema);
                zip.Close();
                stream.Close();
            }
            catch (Exception ex)
            {
                SetPodataka = new DataSet();
                Greska = ex.Message;
            }

            // The status table is processed only when decompression succeeded.
            if (Greska == string.Empty && SetPodataka != null && SetPodataka.Tables.Count > 0)
            {
                DataTable DTOdgovor = SetPodataka.Tables[0];
                try
                {
                    SetPodataka.Tables.Remove(DTOdgovor);
                }
                catch { }

                // PoslataGreska
                try
                {
                    // Here the procedure error text is written into Greska itself, so Greska
                    // carries either the transport error or the procedure error.
                    Greska = DTOdgovor.Rows[0]["PoslataGreska"].ToString();
                }
                catch { }

                try
                {
                    // After the status table is removed, Tables[0] is the first data table of the
                    // reply and its first cell is the scalar. Null is returned when no such table,
                    // row or cell exists.
                    rezultujuceVrednost = SetPodataka.Tables[0].Rows[0][0];
                }
                catch { rezultujuceVrednost = null; }
            }
            return rezultujuceVrednost;
        }
    }
}
