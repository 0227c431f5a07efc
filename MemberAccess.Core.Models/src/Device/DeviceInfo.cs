/*
 * Describes a client device by Guid id, platform, app version and OS version.
 */
using System;

namespace MemberAccess.Core.Models.Device
{
    public class DeviceInfo
    {
        public Guid Id { get; set; }
        public Platform Platform { get; set; }
        public string AppVersion { get; set; }
        public string OsVersion { get; set; }
    }
}
