/*
 * Holds one search: the text searched for and a ResultCollection of hits. Each Result is built
 * through a chain of constructors, each adding one value to the previous one, so any field not
 * passed stays null. Only Enabled can change after construction.
 */
namespace Albeno.Pos
{
    using Albeno.Pos.UI.Forms;
    using System;
    using System.Collections;

    internal class Search
    {
        public string What;
        public ResultCollection Results = new ResultCollection();

        public Search(string what)
        {
            this.What = what;
        }

        public class Result
        {
            private readonly int id;
            private readonly string name;
            private readonly int ptr;
            private readonly string tag;
            private readonly object[] tags;
            private PartnerInfo partnerInfo;
            private bool enabled;

            /// <summary>
            /// Every other constructor chains down to this one, so each Result starts with Enabled
            /// set to true.
            /// </summary>
            public Result(int ptr, int id, string name)
            {
                this.id = id;
                this.name = name;
                this.ptr = ptr;
                Enabled = true;
            }

            public Result(int ptr, int id, string name, string tag) : this(ptr, id, name)
            {
                this.tag = tag;
            }

            public Result(int ptr, int id, string name, string tag, object[] tags) : this(ptr, id, name, tag)
            {
                this.tags = tags;
            }

            /// <summary>
            /// PartnerInfo is set only here. Results made with the shorter constructors return null
            /// for it, and likewise for Tag and Tags when those are not passed.
            /// </summary>
            public Result(int ptr, int id, string name, string tag, object[] tags, PartnerInfo partnerInfo) : this(ptr, id, name, tag, tags)
            {
                this.partnerInfo = partnerInfo;
            }

            public int Id
            {
                get
                {
                    return this.id;
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
            }

            public int Ptr
            {
                get
                {
                    return this.ptr;
                }
            }

            public string Tag
            {
                get
                {
                    return this.tag;
                }
            }

            public object[] Tags
            {
                get
                {
                    return this.tags;
                }
            }

            public bool Enabled
            {
                get
                {
                    return this.enabled;
                }
                set
                {
                    this.enabled = value;
                }
            }

            public PartnerInfo PartnerInfo
            {
                get
                {
                    return this.partnerInfo;
                }
            }
        }

        public class ResultCollection : CollectionBase
        {
            public void Add(Search.Result item)
            {
                // A null item is dropped silently, so Count never includes nulls.
                if (item != null)
                {
                    this.List.Add(item);
                }
            }

            public Search.Result this[int index]
            {
                get
                {
                    // An index outside 0 to Count-1 returns null instead of throwing, so callers
                    // must check for null; with three results, index 3 and index -1 both give
                    // null.
                    if ((index <= -1) || (index >= this.List.Count))
                    {
                        return null;
                    }
                    return (Search.Result) this.List[index];
                }
            }
        }
    }
}
