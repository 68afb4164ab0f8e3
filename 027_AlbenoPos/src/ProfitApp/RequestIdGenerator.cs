/*
 * Produces a request id once per instance, at construction, and returns that same string for the
 * instance's lifetime.
 */
using System;

namespace Albeno.Pos.ProfitApp
{
    class RequestIdGenerator: IRequestIdGenerator
    {
        private string requestId;

        internal RequestIdGenerator()
        {
            requestId = GenerateRequestId();
        }
        private string GenerateRequestId()
        {
            DateTime timeStamp = DateTime.Now;
            // The format is a new GUID, an underscore, then local time as yyMMddHHmmss; the GUID
            // keeps ids from two instances created in the same second distinct.
            string requestId = string.Format("{0}_{1}{2}{3}{4}{5}{6}", Guid.NewGuid(), string.Format("{0:yy}", timeStamp),
                                                                                    string.Format("{0:MM}", timeStamp),
                                                                                    string.Format("{0:dd}", timeStamp),
                                                                                    string.Format("{0:HH}", timeStamp),
                                                                                    string.Format("{0:mm}", timeStamp),
                                                                                    string.Format("{0:ss}", timeStamp));

            // Every generated id is logged at info level.
            Logger.Log.InfoFormat("IRequestIdGenerator/RequestIdGenerator/GenerateRequestId => " + requestId);
            return requestId;
        }
        public string RequestId
        {
            get { return requestId; }
        }
    }
}
