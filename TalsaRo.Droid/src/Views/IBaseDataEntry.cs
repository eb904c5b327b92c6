/*
 * Declares a single parameterless Save operation for implementing views to provide.
 */
namespace TalsaRo.Droid.Views
{
    public interface IBaseDataEntry
    {
        void Save();
    }
}
