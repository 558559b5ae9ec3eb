using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using std;
using char16_t = System.UInt16;
using wchar_t = System.Char;

internal class StringConverter
{
    public unsafe static string ToCSharpString(i* src)
    {
        char16_t* temp2 = (char16_t*)src;
        // A capacity of 8 or more at offset 20 means the text lives in a heap buffer whose pointer
        // is the first field; otherwise it sits inline.
        if (8 <= *(uint*)((byte*)src + 20)) {
            temp2 = (char16_t*)(*(nint*)src);
        }
        return new string((wchar_t*)temp2);
    }

    public unsafe static string ToCSharpString(h* src, uint codePage)
    {
        uint size = *(uint*)((byte*)src + 16);
        // Size at offset 16 is the byte count; zero yields an empty string without reading the
        // buffer.
        if (0 == size) {
            return "";
        }
        byte[] buffer = new byte[size];
        for (uint count = 0; count < size; count++) {
            sbyte* temp2 = (sbyte*)src;
            if (16 <= *(uint*)((byte*)src + 20)) {
                temp2 = (sbyte*)(*(nint*)src);
            }
            buffer[count] = (byte)temp2[count];
        }
        switch (codePage) {
            case 0:
                return Encoding.ASCII.GetString(buffer);
            case 65000:
                return Encoding.UTF7.GetString(buffer);
            case 65001:
                return Encoding.UTF8.GetString(buffer);
            // Only code pages 0, 65000 and 65001 are handled; any other throws.
            default:
                throw new Exception("编码转换未实现");
        }
    }
}
