/*
 * Reads the Windows registry through advapi32 P/Invoke so a caller can pick the 32-bit or 64-bit
 * view. A path like "HKEY_LOCAL_MACHINE\SOFTWARE\X" is split into a hive name, which RetRegHive
 * maps to a predefined handle, and a subkey. RegExist and RegFind then open the key with KEY_READ
 * plus the chosen WOW64 flag and close the handle before returning. The opened handle lives in an
 * instance field, so each call on an instance overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace CustomActions
{
    class RENNEVORegistryOperations
    {
        private int KEY_READ = 0x20019; // ((STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY) & (~SYNCHRONIZE))
        /// <summary>
        /// The WOW64 flags are added to KEY_READ. Their bits do not overlap, so 0x20019 + 0x0200 =
        /// 0x20219, the same result as a bitwise OR.
        /// </summary>
        private int KEY_WOW64_32KEY = 0x0200;
        private int KEY_WOW64_64KEY = 0x0100;

        /// <summary>
        /// Holds the handle from the latest successful RegOpenKeyEx; each method closes it before
        /// returning.
        /// </summary>
        private nuint hkResult;

        //
        //Reg Open Key: Runs the API's to open a key and query the result
        //
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(
            nuint hKey,
            string subKey,
            int ulOptions,
            int samDesired,
            out nuint hkResult
        );

        /// <summary>
        /// lpcbData goes in as the buffer size and comes back as the size written.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx_DllImport(
            nuint hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            System.Text.StringBuilder lpData,
            ref int lpcbData
        );

        /// <summary>
        /// Releases a key handle that RegOpenKeyEx opened.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(nuint hKey);

        //
        //Function to convert our string
        //representation of the registry keys to the ones
        //required by the API's.
        //
        private nuint RetRegHive(string strHive)
        {
            nuint HKEY_CLASSES_ROOT = new UIntPtr(0x80000000u);
            nuint HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
            nuint HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
            nuint HKEY_USERS = new UIntPtr(0x80000003u);
            nuint HKEY_PERFORMANCE_DATA = new UIntPtr(0x80000004u);
            nuint HKEY_CURRENT_CONFIG = new UIntPtr(0x80000005u);
            nuint HKEY_DYN_DATA = new UIntPtr(0x80000006u);

            switch (strHive)
            {
                case "HKEY_CLASSES_ROOT":
                    return HKEY_CLASSES_ROOT;
                case "HKEY_CURRENT_USER":
                    return HKEY_CURRENT_USER;
                case "HKEY_LOCAL_MACHINE":
                    return HKEY_LOCAL_MACHINE;
                case "HKEY_USERS":
                    return HKEY_USERS;
                case "HKEY_PERFORMANCE_DATA":
                    return HKEY_PERFORMANCE_DATA;
                case "HKEY_CURRENT_CONFIG":
                    return HKEY_CURRENT_CONFIG;
                case "HKEY_DYN_DATA":
                    return HKEY_DYN_DATA;
            }
            // A name not in the list, including a lowercase or misspelled one, falls back to
            // HKEY_LOCAL_MACHINE because the string switch is case-sensitive.
            return HKEY_LOCAL_MACHINE;

        }

        //
        //Function to figure out if the registry exists.
        //
        public bool RegExist(string strKey, int osBit)
        {
            string[] Key = strKey.Split('\\');
            // Removes the hive name and its backslash, so "HKEY_LOCAL_MACHINE\SOFTWARE\X" gives
            // "SOFTWARE\X". A path with no backslash makes Remove throw
            // ArgumentOutOfRangeException.
            String SubKey = strKey.Remove(0, Key[0].Length + 1);
            int OSTYPE = 0;

            // Any osBit other than 32 selects the 64-bit view.
            if (osBit == 32)
                OSTYPE = KEY_WOW64_32KEY;
            else
                OSTYPE = KEY_WOW64_64KEY;

            if (RegOpenKeyEx(RetRegHive(Key[0]), SubKey, 0, KEY_READ+OSTYPE, out hkResult)==0)
            {
                RegCloseKey(hkResult);
                return true;
            }
            else
                return false;
        }

        //
        //Function is similar to the above one, except this one
        //will return the value of the given registry entry.
        //
        public string RegFind(string strKey, string strData, int osBit)
        {
            string[] Key = strKey.Split('\\');
            String SubKey = strKey.Remove(0, Key[0].Length + 1);

	        int OSTYPE = (osBit == 32) ? KEY_WOW64_32KEY : KEY_WOW64_64KEY;
	        if (RegOpenKeyEx(RetRegHive(Key[0]), SubKey, 0, KEY_READ+OSTYPE, out hkResult) == 0)
            {
                // The builder holds 100 characters and that capacity is passed as the size. The
                // query's return code is not checked, so the result is whatever the builder holds
                // afterwards, which starts empty. A key that cannot be opened yields null instead.
                StringBuilder sb = new StringBuilder(100);
                int sbCapacity = sb.Capacity;
                uint lpType;
                RegQueryValueEx_DllImport(hkResult, strData, 0, out lpType, sb, ref sbCapacity);
                RegCloseKey(hkResult);
                return sb.ToString();
            }
            return null;
        }
    }
}
