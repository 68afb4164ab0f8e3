/*
 * Static item data types numbered from 1, so the default value 0 names no member.
 */
using System;
using System.Windows.Forms;


namespace Albeno.Pos.Hosts
{
    enum StaticItemDataType
    {
        Boolean = 1,
        String = 2,
        Integer = 3,
    }
}
