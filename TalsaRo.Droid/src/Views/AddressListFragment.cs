namespace TalsaRo.Droid.Views
{
    public class AddressListFragment : BindingFragment
    {
        public AddressListFragment() : base(Resource.Layout.address_list) { }
    }
}
