/*
 * Copies text out of native std string objects into .NET strings by reading their memory at fixed
 * offsets. Offset 0 holds either the characters or a pointer to them, offset 16 holds the size,
 * and offset 20 holds a field that selects between the two.
 */
using System;
using System.Text;
using std;

internal class StringConverter
{
    public unsafe static string ToCSharpString(wstring* src)
    {
        char* text = (char*)src;
        // When the field is 8 or more, the first field is a pointer to the wide characters; below
        // 8 they sit inline in the object. Either way they are read up to a null terminator.
        if (8 <= *(uint*)((byte*)src + 20)) {
            text = (char*)(*(nint*)src);
        }
        return new string(text);
    }

    /// <summary>
    /// Copies size bytes, read inline or through the pointer at offset 0 when offset 20 holds 16 or
    /// more. It then decodes them by code page: 0 as ASCII, 65000 as UTF-7, 65001 as UTF-8, and any
    /// other code page throws.
    /// </summary>
    public unsafe static string ToCSharpString(@string* src, uint codePage)
    {
        uint size = *(uint*)((byte*)src + 16);
        if (0 == size) {
            return "";
        }
        byte[] buffer = new byte[size];
        for (uint count = 0; count < size; count++) {
            sbyte* text = (sbyte*)src;
            if (16 <= *(uint*)((byte*)src + 20)) {
                text = (sbyte*)(*(nint*)src);
            }
            buffer[count] = (byte)text[count];
        }
        switch (codePage) {
            case 0:
                return Encoding.ASCII.GetString(buffer);
            case 65000:
                return Encoding.UTF7.GetString(buffer);
            case 65001:
                return Encoding.UTF8.GetString(buffer);
            default:
                throw new Exception("编码转换未实现");
        }
    }
}
