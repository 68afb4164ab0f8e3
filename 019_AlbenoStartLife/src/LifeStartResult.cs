/*
 * Immutable outcome of a points request: a status, the parsed GetPointsResult and a description.
 * Both the get-points and set-points calls return this type. The parameterless constructor gives
 * status Null with an empty placeholder response, so Response is not null in that case.
 */
using Albeno.StartLife.Enums;
using Albeno.StartLife.Members;

namespace Albeno.StartLife
{
    public class LifeStartResult : ILifeStartResult
    {
        private LifeStartStatusType status;
        private GetPointsResult response;
        private string description;

        public LifeStartResult()
        {
            this.status = LifeStartStatusType.Null;
            this.description = string.Empty;
            this.response = new GetPointsResult(string.Empty);
        }
        public LifeStartResult(LifeStartStatusType status, GetPointsResult response, string description)
        {
            this.status = status;
            this.description = description;
            this.response = response;
        }

        public LifeStartStatusType LifeStartStatus
        {
            get { return this.status; }
        }
        public GetPointsResult Response
        {
            get { return this.response; }
        }
        public string Description
        {
            get { return this.description; }
        }
    }
}
