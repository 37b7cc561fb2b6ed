/*
 * Pairs a category name with its candidate family types and the chosen default, each candidate
 * holding a name and two integer ids.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EllaVio.HelperClasses
{
    public class DefaultFamilyTypeCandidate
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public int CateogryId { get; set; }

        /// <summary>
        /// Returns Name, so string conversion, as in a bound list, shows the candidate's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    public class FamilyTypeRecord
    {
        public string CategoryName { get; set; }
        public List<DefaultFamilyTypeCandidate> DefaultFamilyTypeCandidates { get; set; }
        public DefaultFamilyTypeCandidate DefaultFamilyType { get; set; }
    }
}
