/*
 * Converts between Unity Color and packed 32-bit integers, one byte per channel scaled to the 0..1
 * range.
 */
using UnityEngine;
using System;

namespace Libraries
{
    public class ColorConvert
    {
        public static Color FromUint(uint value)
        {
            Color color = new Color();
            // BitConverter uses machine byte order, so on a little-endian machine bytes[3] is the
            // most significant byte and the value reads as 0xRRGGBBAA: 0xFF000080 gives red 1 and
            // alpha about 0.5.
            byte[] bytes = BitConverter.GetBytes(value);
            color.r = bytes[3] / 255.0f;
            color.g = bytes[2] / 255.0f;
            color.b = bytes[1] / 255.0f;
            color.a = bytes[0] / 255.0f;
            return color;
        }

        public static Color FromInt(int value)
        {
            Color color = new Color();
            byte[] bytes = BitConverter.GetBytes(value);
            color.r = bytes[3] / 255.0f;
            color.g = bytes[2] / 255.0f;
            color.b = bytes[1] / 255.0f;
            color.a = bytes[0] / 255.0f;
            return color;
        }

        public static Color FromARGBInt(int value)
        {
            Color color = new Color();
            // Here the packing is 0xAARRGGBB.
            byte[] bytes = BitConverter.GetBytes(value);
            color.r = bytes[2] / 255.0f;
            color.g = bytes[1] / 255.0f;
            color.b = bytes[0] / 255.0f;
            color.a = bytes[3] / 255.0f;
            return color;
        }

        public static int ToInt(Color color)
        {
            // The reverse of FromInt; Ceil rounds each channel up, so 0.5 becomes 128.
            var bytes = new byte[4];
            bytes[3] = (byte)Mathf.Ceil(color.r * 255);
            bytes[2] = (byte)Mathf.Ceil(color.g * 255);
            bytes[1] = (byte)Mathf.Ceil(color.b * 255);
            bytes[0] = (byte)Mathf.Ceil(color.a * 255);
            return BitConverter.ToInt32(bytes, 0);
        }
    }

}
