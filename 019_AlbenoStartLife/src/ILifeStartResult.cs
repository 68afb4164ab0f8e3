/*
 * Read-only outcome of a points query: a status level and a description, plus a GetPointsResult
 * payload.
 */
using System.Xml.Serialization;
using Albeno.StartLife.Members;
using Albeno.StartLife.Enums;

namespace Albeno.StartLife
{
    public interface ILifeStartResult
    {
        LifeStartStatusType LifeStartStatus { get; }

        string Description { get; }

        GetPointsResult Response { get; }
    }
}
