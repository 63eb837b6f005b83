using System.Collections.Generic;

namespace JALNEDOR
{
    /// <summary>
    /// Receives the result of RuntimePermissions.RequestPermissions. The list is null when the
    /// device gave no per-permission answer (already granted, nothing to ask, or an error).
    /// </summary>
    public interface IRequestPermissionsEvent
    {
        void Success(List<Permission> permissions);
        void Failure(List<Permission> permissions);
    }
}
