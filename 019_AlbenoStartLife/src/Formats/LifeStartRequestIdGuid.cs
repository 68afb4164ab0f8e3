/*
 * Gives a new GUID string on each call, for use as a request id.
 */
using System;

namespace Albeno.StartLife.Formats
{
    public class LifeStartRequestIdGuid : IRequestIdGenerator
    {
        public string Generate()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
