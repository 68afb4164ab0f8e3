/*
 * Innermost unit data step: passes the unit to the shared scale manager, which validates, sends
 * and deserializes, with no checksum handling here.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class SetUnitDataCommand : ISetUnitDataCommand
    {
        private readonly IScaleManager manager;

        public SetUnitDataCommand(IScaleManager manager)
        {
            this.manager = manager;
        }

        #region ISetUnitDataCommand Members

        public Response SetUnitData(Unit unit)
        {
            return manager.SetUnitData(unit);
        }

        #endregion
    }
}
