using System.Drawing;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Paints form info onto a Graphics surface of the given width and height.
    /// </summary>
    internal interface IFormInfoPainter
    { 
        void Paints(Graphics dr, int Width, int Height);
    }
}
