using System.Collections.Generic;
using System.Linq;

namespace Gravity.Farm
{
    /// <summary>
    /// The server's game state document: the state message plus the tutorial progress, which the
    /// client asks for on its own.
    /// </summary>
    public class State : StateMessageEx
    {
        public int TutorialState { get; set; }

        public uint TutorialFlag { get; set; }

        /// <summary>
        /// The state of the farm of that type, or null when there is none.
        /// </summary>
        public FarmSystemState GetFarmSystemState(FarmSystemType farmType)
        {
            return FarmStates.Values.FirstOrDefault(x => x.FarmType == farmType);
        }

        /// <summary>
        /// The species slots of a farm, in id order.
        /// </summary>
        public List<SpeciesState> GetSpeciesStates(FarmSystemType farmType)
        {
            return SpeciesStates.Values.Where(x => x.Farm == farmType).OrderBy(x => x.Id).ToList();
        }
    }
}
