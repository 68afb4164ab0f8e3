/*
 * Result of an online fiscal call, exposing a success flag and the HTTP status code.
 */
using System;
using System.Net;

using Albeno.Pos.Devices;

namespace Albeno.Pos.Devices
{
    internal interface IAdapterFiscOnLineResultType
    {
        Boolean IsOK { get; }
        HttpStatusCode GetHttpStatusCode { get; }
    }
}
