/*
 * Marker attribute that AddLicenses finds by reflection to copy properties from license settings.
 */
using System;

namespace WinGAEB.Settings
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GetFromLicenseFileAttribute : Attribute
    {
    }
}
