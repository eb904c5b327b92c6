/*
 * First MPIN request step, sending app id, device id and user role.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class MPinRequestStage1Dto
    {
        public string AppId { get; set; }
        public string DeviceId { get; set; }
        public string UserRole { get; set; }
    }
}
