/*
 * Pairs a fixed integer Ptr with a dictionary of ButtonInfo keyed by AdditionalButtonType. The
 * dictionary starts empty, and callers fill it through ButtonMap, which returns the same instance
 * each time, so each type holds at most one button.
 */
using System.Collections.Generic;

namespace Albeno.Pos
{
    class ButtonGroupInfo
    {
        readonly int ptr;
        readonly IDictionary<AdditionalButtonType, ButtonInfo> buttonMap;

        public ButtonGroupInfo(int ptr)
        {
            this.ptr = ptr;
            buttonMap = new Dictionary<AdditionalButtonType, ButtonInfo>();
        }

        public int Ptr
        {
            get { return ptr; }
        }

        public IDictionary<AdditionalButtonType, ButtonInfo> ButtonMap
        {
            get { return buttonMap; }
        }
    }
}
