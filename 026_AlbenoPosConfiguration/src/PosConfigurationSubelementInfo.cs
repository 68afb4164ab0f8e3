/*
 * Immutable description of one sub-element of the setup file. SubelementType picks the sub-reader
 * and sub-writer, and Name is the XML element the reader looks up and the writer creates.
 * Mandatory makes the reader throw when the element is absent. All four values are fixed in the
 * constructor and exposed read-only.
 */
using System;

namespace Albeno.Pos.Configuration
{
	class PosConfigurationSubelementInfo : IPosConfigurationSubelementInfo
	{
        private readonly PosConfigurationSubelementType subelementType;
        private readonly Type systemType;
        private readonly string name;
        private readonly bool mandatory;
        
        public PosConfigurationSubelementInfo(PosConfigurationSubelementType subelementType, Type systemType, string name, bool mandatory)
        {
            this.subelementType = subelementType;
            this.systemType = systemType;
            this.name = name;
            this.mandatory = mandatory;
        }

        public PosConfigurationSubelementType SubelementType
        {
            get { return this.subelementType; }
        }
        
        public Type SystemType
        {
        	get { return this.systemType; }
        }
        
        public string Name
        {
        	get { return this.name; }
        }
        
        public bool Mandatory
        {
        	get { return this.mandatory; }
        }

	}
}
