using System;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Albeno.Pos.CardsServer
{
    // The event data of the service's asynchronous calls, which the delegates in
    // CardsServerTypes.cs name, in the form System.Web.Services generates.

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class ActivateCardCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ActivateCardCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get { RaiseExceptionIfNecessary(); return (int)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class CancelCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal CancelCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Error Result
        {
            get { RaiseExceptionIfNecessary(); return (Error)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class ConfirmCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ConfirmCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Error Result
        {
            get { RaiseExceptionIfNecessary(); return (Error)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class GetCardStatusActivateCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetCardStatusActivateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Card Result
        {
            get { RaiseExceptionIfNecessary(); return (Card)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class GetCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Card Result
        {
            get { RaiseExceptionIfNecessary(); return (Card)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class GetErrorDataSetCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetErrorDataSetCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Error Result
        {
            get { RaiseExceptionIfNecessary(); return (Error)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class GetRestrictedItemsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetRestrictedItemsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Card card
        {
            get { RaiseExceptionIfNecessary(); return (Card)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class Insert2CompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal Insert2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get { RaiseExceptionIfNecessary(); return (int)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class InsertCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal InsertCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get { RaiseExceptionIfNecessary(); return (int)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class ReserveCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ReserveCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Reservation Result
        {
            get { RaiseExceptionIfNecessary(); return (Reservation)results[0]; }
        }
    }

    [GeneratedCode("System.Web.Services", "4.8.9037.0")]
    [DesignerCategory("code")]
    public partial class ReserveInstalmentsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ReserveInstalmentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Reservation Result
        {
            get { RaiseExceptionIfNecessary(); return (Reservation)results[0]; }
        }
    }
}
