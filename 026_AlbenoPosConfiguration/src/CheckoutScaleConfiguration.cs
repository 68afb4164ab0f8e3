/*
 * Plain mutable holder for a scale's model, port number and weighing flag, filled by a reader and
 * read back by a writer. Each property wraps its backing field, so unset values stay at their type
 * defaults.
 */
namespace Albeno.Pos.Configuration
{
    internal class CheckoutScaleConfiguration : ICheckoutScaleConfiguration
    {
        private CheckoutScaleModelType model;

        private int port;
        private bool checkoutScaleWeighingScale;

        public CheckoutScaleModelType Model
        {
            get { return this.model; }
            set { this.model = value; }
        }

        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        public bool CheckoutScaleWeighingScale
        {
            get { return this.checkoutScaleWeighingScale; }
            set { this.checkoutScaleWeighingScale = value; }
        }
    }
}
