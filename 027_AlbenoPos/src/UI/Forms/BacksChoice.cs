/*
 * Holds one selectable entry for BacksChoices: an integer id and a display name.
 */
namespace Albeno.Pos.UI.Forms
{
    class BacksChoice
    {
        internal int Id { get; set; }
        internal string Name { get; set; }
    }
}
