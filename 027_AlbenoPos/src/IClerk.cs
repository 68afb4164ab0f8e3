/*
 * Describes a clerk with an id, names, totals, a default flag and an Errors value, plus analytics
 * that list clerks and show them for a draft; TotalCount is a decimal, not an integer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal interface IClerk
    {
        int Ptr { get; set; }
        string IdClerk { get; set; }
        String NameClerk { get; set; }
        String LastNameClerk { get; set; }
        decimal TotalValue { get; set; }
        decimal TotalCount { get; set; }
        bool Defaultni { get; set; }
        Errors Error { get; set; }
    }

    internal interface IClerkAnalytics
    {
        IList<IClerk> ClerkLists { get; }
        void Show(Draft draft);
    }
}
