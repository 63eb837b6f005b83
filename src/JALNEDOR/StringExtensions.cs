using System.Collections.Generic;

namespace JALNEDOR
{
    public static class StringExtensions
    {
        /// <summary>
        /// Compares dotted versions part by part (a missing part counts as 0): 1 when version is
        /// newer than other, 0 when the same, -1 when older. Example: "1.2.10" against "1.2.9" gives 1.
        /// </summary>
        public static int CompareVersion(this string version, string other)
        {
            string[] a = (version ?? string.Empty).Split('.');
            string[] b = (other ?? string.Empty).Split('.');
            for (int i = 0; i < a.Length || i < b.Length; i++)
            {
                int x = 0, y = 0;
                if (i < a.Length) int.TryParse(a[i], out x);
                if (i < b.Length) int.TryParse(b[i], out y);
                if (x != y) return x > y ? 1 : -1;
            }
            return 0;
        }

        static readonly Dictionary<Permission, string> AndroidPermissions = new Dictionary<Permission, string>
        {
            { Permission.ReadExternalStorage, "android.permission.READ_EXTERNAL_STORAGE" },
            { Permission.WriteExternalStorage, "android.permission.WRITE_EXTERNAL_STORAGE" },
        };

        /// <summary>
        /// Android's permission name, e.g. "android.permission.WRITE_EXTERNAL_STORAGE", to its
        /// Permission. Throws ArgumentException for a permission the game does not use.
        /// </summary>
        public static Permission ToPermission(this string permission)
        {
            foreach (KeyValuePair<Permission, string> pair in AndroidPermissions)
            {
                if (pair.Value == permission)
                {
                    return pair.Key;
                }
            }
            throw new System.ArgumentException("Unknown permission: " + permission);
        }

        /// <summary>
        /// The Android permission names of the list, in its order.
        /// </summary>
        public static string[] ToStringArray(this List<Permission> permissions)
        {
            return permissions.ConvertAll(p => AndroidPermissions[p]).ToArray();
        }

    }
}
