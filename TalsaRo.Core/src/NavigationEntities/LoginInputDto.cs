/*
 * Carries login input: user id, password, user role and a Dob string.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class LoginInputDto
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string UserRole { get; set; }
        public string Dob { get; set; }
    }
}
