/*
 * Tests whether any held role ranks at or above a minimum.
 */
namespace QuaviTra.NetStd.Devices.Authentication;

public static class PCS10RoleExtensions
{
	public static bool IsElevated(this HashSet<PCS10Role> roles, PCS10Role minRequired) => roles.Any(r => r >= minRequired);
}
