/*
 * Mutable result of an authorization step: a status level, a numeric response code, a description
 * and a raw string buffer, all of them settable.
 */
using System;
using Albeno.StartLife.Enums;

namespace Albeno.StartLife
{
    public interface ILifeStartAuthorizationResult
    {
        LifeStartStatusType LifeStartStatus { get; set; }

        string Buffer { get; set; }

        string Description { get; set; }

        LifeStartResponseCodes ResponseCode { get; set; }
    }
}
