/*
 * Exposes annuity rate tables as enumerable sequences: one general table plus tables named after
 * specific codes. The 850J rates are split into term bands 0, 1 to 5, 6 to 10, 11 to 15 and 16 to
 * 20. A caller picks the band's table from the term before searching it.
 */
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Repositories
{
    public interface IBasicAnnuityRepository
    {
        IEnumerable<BasicAnnuityDto> Table { get; }

        IEnumerable<BasicAnnuity850A2GDto> BasicAnnuity850A2GTable { get; }

        IEnumerable<BasicAnnuity850HDto> BasicAnnuity850HTable { get; }

        IEnumerable<BasicAnnuity850IDto> BasicAnnuity850ITable { get; }

        IEnumerable<BasicAnnuity850JTerm0> BasicAnnuity850JTerm0Table { get; }

        IEnumerable<BasicAnnuity850JTerm1To5> BasicAnnuity850JTerm1To5Table { get; }

        IEnumerable<BasicAnnuity850JTerm6To10> BasicAnnuity850JTerm6To10Table { get; }

        IEnumerable<BasicAnnuity850JTerm11To15> BasicAnnuity850JTerm11To15Table { get; }

        IEnumerable<BasicAnnuity850JTerm16To20> BasicAnnuity850JTerm16To20Table { get; }

        IEnumerable<BasicAnnuity857Dto> BasicAnnuity857Table { get; }

        IEnumerable<BasicAnnuity858Dto> BasicAnnuity858Table { get; }
        }
}
