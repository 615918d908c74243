/*
 * Builds the dash-separated MAC string of the first network interface that is up, used as the
 * device ID in every server request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace modules.firmware_upgrade.utils
{
  public class upgradeUtils {
    public static string get_mac_string() {
      // The 12 hex digits parse into the low 48 bits of an Int64. On little-endian hardware its
      // first six bytes hold them lowest first, so reversing restores the printed order, including
      // a leading 00 byte. With no six-byte interface up, FirstOrDefault yields null and the parse throws.
      byte[] mac_char_array = System.BitConverter.GetBytes(
        System.Int64.Parse(
          System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
            .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.GetPhysicalAddress().GetAddressBytes().Length == 6)
            .Select(nic => nic.GetPhysicalAddress().ToString())
            .FirstOrDefault(), NumberStyles.HexNumber, CultureInfo.CurrentCulture.NumberFormat));
      //net的mac的数据是直接匹配到bit64中的，会导致高位的0x00漏掉
      byte[] bytes = new Byte[6];
      System.Array.Copy(mac_char_array, bytes, 6);
      System.Array.Reverse(bytes);
      System.Text.StringBuilder sb = new StringBuilder();
      foreach (byte b in bytes)
      {
        sb.Append((b.ToString("X2") + "-"));
      }

      // Drops the trailing dash left by the loop, giving the form 00-1A-2B-3C-4D-5E.
      sb.Remove(sb.Length - 1, 1); //归一处理

      return sb.ToString();
    }
  }
}
