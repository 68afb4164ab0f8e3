/*
 * Holds a payee's numeric id and name, set through the constructor or the settable properties,
 * with no validation.
 */
namespace Albeno.Pos.UI.Forms
{
    class UbpPayee
    {
        private int id;
        private string name;

        internal UbpPayee(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
