using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.CardsServer
{
    /// <summary>
    /// Client of the cards server's SOAP service (cards, reservations, top-ups, activation), in the
    /// form System.Web.Services generates, with the operations Carder calls. Carder sets Url from the
    /// setup (InternalCards.ServerUrl) and Timeout before each call.
    /// </summary>
    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ServiceSoap", Namespace = Service.Namespace)]
    public partial class Service : SoapHttpClientProtocol
    {
        internal const string Namespace = "http://cards.example/albeno.pos.cards.server/";

        [SoapDocumentMethod(Namespace + "Get", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Card Get(Caller caller, Guid card, string alter, bool manual, bool buffer)
        {
            object[] results = this.Invoke("Get", new object[] { caller, card, alter, manual, buffer });
            return (Card)results[0];
        }

        [SoapDocumentMethod(Namespace + "GetRestrictedItems", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void GetRestrictedItems(string procedure, ParameterArray[] parameters, ref Card card, int posNumber, int sector)
        {
            object[] results = this.Invoke("GetRestrictedItems", new object[] { procedure, parameters, card, posNumber, sector });
            card = (Card)results[0];
        }

        [SoapDocumentMethod(Namespace + "GetCardStatusActivate", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Card GetCardStatusActivate(Caller caller, Guid card, string alter, bool manual, bool buffer, int fkst565, int iscurrentfkst565, int idcard)
        {
            object[] results = this.Invoke("GetCardStatusActivate", new object[] { caller, card, alter, manual, buffer, fkst565, iscurrentfkst565, idcard });
            return (Card)results[0];
        }

        [SoapDocumentMethod(Namespace + "ActivateCard", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ActivateCard(Caller caller, int korId, int fk_st_201, int fk_Id_Fk_St_201, int fk_st_565)
        {
            object[] results = this.Invoke("ActivateCard", new object[] { caller, korId, fk_st_201, fk_Id_Fk_St_201, fk_st_565 });
            return (int)results[0];
        }

        [SoapDocumentMethod(Namespace + "Reserve", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Reservation Reserve(Caller caller, Reservation reservation, long receipt)
        {
            object[] results = this.Invoke("Reserve", new object[] { caller, reservation, receipt });
            return (Reservation)results[0];
        }

        [SoapDocumentMethod(Namespace + "Confirm", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Error Confirm(Caller caller, Reservation reservation, decimal set1, decimal set2, decimal set3, decimal set4, decimal set5)
        {
            object[] results = this.Invoke("Confirm", new object[] { caller, reservation, set1, set2, set3, set4, set5 });
            return (Error)results[0];
        }

        [SoapDocumentMethod(Namespace + "Cancel", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Error Cancel(Caller caller, Reservation reservation)
        {
            object[] results = this.Invoke("Cancel", new object[] { caller, reservation });
            return (Error)results[0];
        }

        [SoapDocumentMethod(Namespace + "Insert", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int Insert(Caller caller, int card, decimal insert, int fkst214)
        {
            object[] results = this.Invoke("Insert", new object[] { caller, card, insert, fkst214 });
            return (int)results[0];
        }

        [SoapDocumentMethod(Namespace + "GetErrorDataSet", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Error GetErrorDataSet(string procedure, ParameterArray[] parameters)
        {
            object[] results = this.Invoke("GetErrorDataSet", new object[] { procedure, parameters });
            return (Error)results[0];
        }
    }
}
