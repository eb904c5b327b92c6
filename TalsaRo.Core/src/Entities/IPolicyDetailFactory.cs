/*
 * Builds a PolicyDetail from a PolicyDetailRecord, either as given or with a new id.
 */
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities
{
	public interface IPolicyDetailFactory
    {
		PolicyDetail CreateInstance(PolicyDetailRecord policyDetailRecord);
		PolicyDetail CreateInstanceWithNewId(PolicyDetailRecord policyDetailRecord);
	}
}
