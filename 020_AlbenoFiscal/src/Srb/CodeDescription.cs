/*
 * Pairs a status code's severity with its text, as GetDescription builds it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Albeno.Fiscal.Srb
{
    [Serializable]
    public class CodeDescription
    {
        public CodeTypeEnum CodeType { get; set; }
        public string Description { get; set; }
    }
}
