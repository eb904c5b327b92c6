namespace TalsaRo.Droid.Views
{
    public class ContactListFragment : BindingFragment
    {
        public ContactListFragment() : base(Resource.Layout.contact_list) { }
    }
}
