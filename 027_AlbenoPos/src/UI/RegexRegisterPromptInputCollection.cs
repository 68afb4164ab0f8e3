/*
 * A keyed store of prompt inputs that keeps the first entry for each prompt type.
 * GetRegexRegisterPromptInput returns null for an absent key instead of throwing. AddItem ignores
 * null inputs and keys already present, and logs each outcome when info logging is on.
 */
using Albeno.Pos.SCO;
using System.Collections.Generic;

namespace Albeno.Pos.UI
{
    internal class RegexRegisterPromptInputCollection : Dictionary<RegexRegisterPromptType, RegexRegisterPromptInput>
    {
        internal RegexRegisterPromptInput GetRegexRegisterPromptInput(RegexRegisterPromptType propertyType)
        {
            if (!ContainsKey(propertyType))
            {
                return null;
            }
            else
            {
                return this[propertyType];
            }
        }

        internal void AddItem(RegexRegisterPromptType propertyType, RegexRegisterPromptInput input)
        {
            if (input == null)
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("RegexRegisterPromptInputCollection Add method executed. input parameter is null. RegexRegisterPromptType is {0}", propertyType);
                }

                return;
            }

            // A second add for the same type is dropped rather than overwriting the entry, so the
            // first input stays stored.
            if (ContainsKey(propertyType))
            {
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("RegexRegisterPromptInputCollection Add method executed. Collection already contains DraftPropertyType: {0}", propertyType);
                }

                return;
            }

            Add(propertyType, input);

            if (Logger.Log.IsInfoEnabled)
            {
                // A null Error is logged as an empty string, while Buffer is logged as it is.
                Logger.Log.InfoFormat("RegexRegisterPromptInputCollection Add method executed. Added item: {0}/{1}/ Error ==> {2}", propertyType, input.Buffer, input.Error ?? string.Empty);
            }
        }
    }
}
