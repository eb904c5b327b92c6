/*
 * Pairs a Field with a flag saying whether that field is required.
 */
namespace TalsaRo.Core.Entities
{
	public class RequiredFieldRecord
	{
		public Field Field { get; set; }
		public bool Required { get; set; }
	}
}
