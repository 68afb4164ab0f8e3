/*
 * Immutable pair of a request type and its JSON buffer, queued on a draft's ApiRequestJsonList;
 * StartLifeReceiptModifier adds one per run, and ToString includes the full buffer.
 */
using System;

namespace Albeno.Pos
{
    public class DraftApiRequest
    {
        private readonly DraftApiRequestJsonType type;
        private readonly string buffer;

        internal DraftApiRequest(DraftApiRequestJsonType type, string buffer)
        {
            this.type = type;
            this.buffer = buffer;
        }

        internal DraftApiRequestJsonType RequestType
        {
            get { return this.type; }
        }

        internal string Buffer
        {
            get { return this.buffer; }
        }

        public override string ToString()
        {
            return string.Format("DraftApiRequest [DraftApiRequestJsonType = {0}, buffer = {1}]", this.type, this.buffer);
        }
    }
}
