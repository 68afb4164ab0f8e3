/*
 * Describes one configuration subelement: its type key, its CLR type, its name and whether it is
 * mandatory.
 */
using System;

namespace Albeno.Pos.Configuration
{
    internal interface IPosConfigurationSubelementInfo
    {
        PosConfigurationSubelementType SubelementType { get; }
        Type SystemType { get; }
        string Name { get; }
        bool Mandatory { get; }
    }
}
