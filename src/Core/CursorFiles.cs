/*
 * Writes and reads Windows cursor files. Cur packs bitmaps into a cursor directory of 32-bit DIB
 * entries. Ani wraps ready-made .cur byte arrays as "icon" chunks inside a RIFF ACON container. On
 * the reading side, Load uses IsAni and AniFrames to take the first frame of an animated file,
 * then Decode picks one directory entry by size and either decodes an embedded PNG or passes the
 * data to DecodeDib, which produces a top-down 32bpp ARGB Bitmap. No state is shared between
 * methods, and every method works only on the bytes or bitmaps passed in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SensiSync.Core;

/// <summary>Own .cur/.ani writer and .cur/.ani reader.</summary>
internal static class CursorFiles
{
    /// <summary>Write a .cur with the image(s) and hotspot(s) given, each stored as a 32-bit DIB.</summary>
    internal static byte[] Cur(IList<(Bitmap image, Point hotspot)> images)
    {
        // Every DIB is built first, because each directory record must hold its entry's byte
        // length and offset before any image data is written.
        var entries = images.Select(i => Dib(i.image)).ToList();
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        // Header: a reserved zero, type 2 (cursor), then the number of images.
        w.Write((ushort)0); w.Write((ushort)2); w.Write((ushort)images.Count);
        // Image data begins after the 6-byte header and one 16-byte record per image; for example,
        // three images put the first entry at offset 54.
        int offset = 6 + 16 * images.Count;
        for (int i = 0; i < images.Count; i++)
        {
            var (bmp, hot) = images[i];
            // A side of 256 or more is stored as 0, which Decode reads back as 256.
            w.Write((byte)(bmp.Width >= 256 ? 0 : bmp.Width));
            w.Write((byte)(bmp.Height >= 256 ? 0 : bmp.Height));
            // Colour count and reserved byte; in a cursor record the next two ushorts hold the
            // hotspot instead of planes and bit count.
            w.Write((byte)0); w.Write((byte)0);
            w.Write((ushort)hot.X); w.Write((ushort)hot.Y);
            w.Write(entries[i].Length); w.Write(offset);
            offset += entries[i].Length;
        }
        // Entries are written in directory order, so they land at the offsets accumulated above.
        foreach (var e in entries) w.Write(e);
        return ms.ToArray();
    }

    /// <summary>32-bit ARGB bottom-up entry followed by its transparency mask rows.</summary>
    private static byte[] Dib(Bitmap bmp)
    {
        int w = bmp.Width, h = bmp.Height;
        // Each mask row has one bit per pixel, padded to 4 bytes; width 48 needs 6 bytes, rounded
        // up to 8.
        int maskStride = ((w + 31) / 32) * 4;
        var px = Pixels(bmp, out int stride);
        using var ms = new MemoryStream();
        using var bw = new BinaryWriter(ms);
        // BITMAPINFOHEADER with the height doubled, because the stored height covers the colour
        // rows plus the AND mask rows.
        bw.Write(40); bw.Write(w); bw.Write(h * 2); bw.Write((ushort)1); bw.Write((ushort)32);
        // No compression, image size of colour plus mask bytes, then zero resolutions and palette
        // counts.
        bw.Write(0); bw.Write(w * h * 4 + maskStride * h); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
        // DIB rows are bottom-up, so the last row goes first; only w*4 bytes per row are copied,
        // which drops any stride padding.
        for (int y = h - 1; y >= 0; y--)
            bw.Write(px, y * stride, w * 4);
        var mask = new byte[maskStride];
        for (int y = h - 1; y >= 0; y--)
        {
            // The row buffer is reused, so bits from the previous row must be cleared.
            Array.Clear(mask, 0, mask.Length);
            for (int x = 0; x < w; x++)
                if (px[y * stride + x * 4 + 3] == 0) mask[x >> 3] |= (byte)(0x80 >> (x & 7));
            bw.Write(mask);
        }
        return ms.ToArray();
    }

    private static byte[] Pixels(Bitmap bmp, out int stride)
    {
        // Locking as Format32bppArgb yields B, G, R, A bytes per pixel whatever the source format,
        // which is the byte order a 32-bit DIB stores.
        var d = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
            ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try
        {
            stride = d.Stride;
            var a = new byte[d.Stride * bmp.Height];
            // The finally block unlocks the bitmap even if the copy throws.
            Marshal.Copy(d.Scan0, a, 0, a.Length);
            return a;
        }
        finally { bmp.UnlockBits(d); }
    }

    /// <summary>RIFF ACON: anih header with a rate of jiffiesPerFrame, and the frames in LIST fram.</summary>
    internal static byte[] Ani(IList<byte[]> frames, int jiffiesPerFrame, int size)
    {
        // Frames go into their own stream first because the RIFF and LIST sizes need its length;
        // leaveOpen keeps frs usable after the writer is disposed.
        using var frs = new MemoryStream();
        using (var w = new BinaryWriter(frs, System.Text.Encoding.ASCII, true))
        {
            w.Write(System.Text.Encoding.ASCII.GetBytes("fram"));
            foreach (var f in frames)
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("icon"));
                w.Write(f.Length);
                w.Write(f);
                // RIFF chunks are word-aligned, so an odd-length frame gets a pad byte that its
                // size field does not count.
                if (f.Length % 2 == 1) w.Write((byte)0);
            }
        }
        using var ms = new MemoryStream();
        using var bw = new BinaryWriter(ms);
        bw.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
        // The RIFF size counts everything after itself: 4 for "ACON", 44 for the anih chunk
        // (8-byte header plus 36-byte body), 8 for the LIST header, plus the list body.
        bw.Write(4 + 44 + 8 + (int)frs.Length);
        bw.Write(System.Text.Encoding.ASCII.GetBytes("ACON"));
        bw.Write(System.Text.Encoding.ASCII.GetBytes("anih"));
        bw.Write(36);
        // The anih body starts with its own size, which is the same 36 as the chunk size above.
        bw.Write(36);
        // Frame count and step count are equal because no sequence chunk reorders the frames.
        bw.Write(frames.Count); bw.Write(frames.Count);
        bw.Write(size); bw.Write(size);
        // When size is 0, the width, height, bit count and plane fields are all written as 0.
        bw.Write(size > 0 ? 32 : 0); bw.Write(size > 0 ? 1 : 0);
        // The rate is in jiffies of 1/60 s per frame, so 4 gives about 67 ms; flag 1 marks the
        // frames as icon data.
        bw.Write(jiffiesPerFrame); bw.Write(1);
        bw.Write(System.Text.Encoding.ASCII.GetBytes("LIST"));
        bw.Write((int)frs.Length);
        bw.Write(frs.ToArray());
        return ms.ToArray();
    }

    internal static Bitmap Load(string path, int size)
    {
        var bytes = File.ReadAllBytes(path);
        if (IsAni(bytes))
        {
            // Only the first frame of an animated cursor is decoded, and an .ani with no icon
            // chunk throws.
            bytes = AniFrames(bytes).FirstOrDefault()
                ?? throw new InvalidDataException("Cursor animado sem quadros.");
        }
        // The hotspot is discarded; only the image is returned.
        return Decode(bytes, size, out _);
    }

    internal static bool IsAni(byte[] b)
    {
        return b.Length > 12 && System.Text.Encoding.ASCII.GetString(b, 0, 4) == "RIFF"
            && System.Text.Encoding.ASCII.GetString(b, 8, 4) == "ACON";
    }

    internal static List<byte[]> AniFrames(byte[] b)
    {
        var frames = new List<byte[]>();
        // Scanning starts after the 12-byte RIFF header and form type.
        int pos = 12;
        while (pos + 8 <= b.Length)
        {
            string tag = System.Text.Encoding.ASCII.GetString(b, pos, 4);
            int size = BitConverter.ToInt32(b, pos + 4);
            // A negative or overlong size ends the scan and returns the frames found so far rather
            // than throwing.
            if (size < 0 || size > b.Length - pos - 8) break;
            if (tag == "LIST" && size >= 4 && System.Text.Encoding.ASCII.GetString(b, pos + 8, 4) == "fram")
            {
                // Inner chunks start after the LIST header and the "fram" tag, and end limits them
                // to the list body.
                int innerPos = pos + 12;
                int end = pos + 8 + size;
                while (innerPos + 8 <= end)
                {
                    string id = System.Text.Encoding.ASCII.GetString(b, innerPos, 4);
                    int innerSize = BitConverter.ToInt32(b, innerPos + 4);
                    if (innerSize < 0 || innerSize > end - innerPos - 8) break;
                    if (id == "icon")
                    {
                        var icon = new byte[innerSize];
                        Array.Copy(b, innerPos + 8, icon, 0, innerSize);
                        frames.Add(icon);
                    }
                    // Odd sizes skip one pad byte; innerSize 1001 advances 8 + 1001 + 1 = 1010
                    // bytes.
                    innerPos += 8 + innerSize + (innerSize & 1);
                }
            }
            pos += 8 + size + (size & 1);
        }
        return frames;
    }

    /// <summary>Best image nearest (but not below) the requested size, with hotspot.</summary>
    internal static Bitmap Decode(byte[] data, int size, out Point hotspot)
    {
        if (data == null || data.Length < 6)
            throw new InvalidDataException("Arquivo de cursor inválido.");
        int count = BitConverter.ToUInt16(data, 4);
        // Only the reserved word and the directory bounds are checked; the type word at offset 2
        // is not.
        if (BitConverter.ToUInt16(data, 0) != 0 || count == 0 || 6L + count * 16L > data.Length)
            throw new InvalidDataException("Arquivo de cursor inválido.");
        // The chosen entry is the smallest width at or above size, or the largest if none reaches
        // it. With widths 32, 48 and 64, size 40 picks 48 and size 100 picks 64.
        int best = -1, bestSize = 0;
        for (int i = 0; i < count; i++)
        {
            int s = data[6 + i * 16];
            if (s == 0) s = 256;
            bool better = best < 0
                || (s >= size && (bestSize < size || s < bestSize))
                || (bestSize < size && s > bestSize);
            if (better) { best = i; bestSize = s; }
        }
        int o = 6 + best * 16;
        // In a cursor directory, bytes 4 and 6 of each record hold the hotspot X and Y.
        hotspot = new Point(BitConverter.ToUInt16(data, o + 4), BitConverter.ToUInt16(data, o + 6));
        int len = BitConverter.ToInt32(data, o + 8), off = BitConverter.ToInt32(data, o + 12);
        // Long arithmetic keeps off + len from overflowing before the bounds check.
        if (len < 0 || off < 0 || (long)off + len > data.Length)
            throw new InvalidDataException("Arquivo de cursor inválido.");
        // Bytes 0x89 0x50 begin the PNG signature. The image is copied into a new Bitmap because
        // GDI+ needs a stream to stay open while an image uses it, and this stream is disposed.
        if (len > 8 && data[off] == 0x89 && data[off + 1] == 0x50)
        {
            using var ms = new MemoryStream(data, off, len);
            using var img = Image.FromStream(ms);
            return new Bitmap(img);
        }
        return DecodeDib(data, off);
    }

    /// <summary>BMP DIB inside .cur: bottom-up, 32 BPP alpha (or AND mask as alpha), or 1/4/8/24 BPP.</summary>
    private static Bitmap DecodeDib(byte[] b, int o)
    {
        if (o < 0 || o + 40L > b.Length)
            throw new InvalidDataException("Arquivo de cursor inválido.");
        int headerSize = BitConverter.ToInt32(b, o);
        int w = BitConverter.ToInt32(b, o + 4);
        // The stored height covers colour plus mask, so it is halved; the absolute value is taken
        // in long so int.MinValue cannot overflow.
        int h = (int)(Math.Abs((long)BitConverter.ToInt32(b, o + 8)) / 2);
        int bits = BitConverter.ToUInt16(b, o + 14);
        int used = BitConverter.ToInt32(b, o + 32);
        if (headerSize < 40 || w <= 0 || h <= 0 || bits < 1 || bits > 32)
            throw new InvalidDataException("Arquivo de cursor inválido.");
        // Only images of 8 bits or fewer have a palette: the header count if nonzero, else 2^bits
        // entries.
        int colors = bits <= 8 ? (used > 0 ? used : 1 << bits) : 0;
        // Pixel rows are padded to 4 bytes; a width of 32 at 4 bpp gives 16-byte rows.
        long pixStrideLong = ((long)w * bits + 31) / 32 * 4;
        long pixLong = (long)o + headerSize + (long)colors * 4;
        // The palette and colour rows must fit in the data; the mask is bounds-checked per pixel
        // below instead.
        if (pixLong > b.Length || pixLong + pixStrideLong * h > b.Length)
            throw new InvalidDataException("Arquivo de cursor inválido.");
        int palette = o + headerSize;
        int pix = (int)pixLong;
        int pixStride = (int)pixStrideLong;
        int maskStart = pix + pixStride * h;
        int maskStride = (int)((w + 31L) / 32 * 4);
        var result = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        var d = result.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        var px = new byte[d.Stride * h];
        bool hasAlpha = false;
        for (int ry = 0; ry < h; ry++)
        {
            // Output row ry comes from stored row h-1-ry, turning the bottom-up DIB into a
            // top-down bitmap.
            int src = pix + (h - 1 - ry) * pixStride;
            long mask = maskStart + (long)(h - 1 - ry) * maskStride;
            for (int x = 0; x < w; x++)
            {
                int dst = ry * d.Stride + x * 4;
                // A mask byte past the end of the data counts as an unset bit, so the pixel stays
                // opaque.
                bool andBit = mask + (x >> 3) < b.Length
                    && (b[(int)(mask + (x >> 3))] & (0x80 >> (x & 7))) != 0;
                byte maskAlpha = andBit ? (byte)0 : (byte)255;
                byte red, green, blue, alpha;
                if (bits == 32)
                {
                    blue = b[src + x * 4]; green = b[src + x * 4 + 1]; red = b[src + x * 4 + 2];
                    if (b[src + x * 4 + 3] != 0) hasAlpha = true;
                    alpha = b[src + x * 4 + 3];
                    px[dst + 3] = (andBit && alpha == 0) ? (byte)0 : alpha;
                }
                else if (bits == 24)
                {
                    blue = b[src + x * 3]; green = b[src + x * 3 + 1]; red = b[src + x * 3 + 2];
                    px[dst + 3] = maskAlpha;
                }
                else
                {
                    // At 4 bpp even x reads the high nibble and odd x the low one; at 1 bpp the
                    // most significant bit comes first.
                    int index = bits == 8 ? b[src + x]
                        : bits == 4 ? (b[src + (x >> 1)] >> ((x & 1) == 0 ? 4 : 0)) & 0xf
                        : (b[src + (x >> 3)] >> (7 - (x & 7))) & 1;
                    int c = palette + index * 4;
                    if (c + 2 >= b.Length)
                    {
                        // The bitmap is unlocked and disposed before throwing, so it is not left
                        // locked.
                        result.UnlockBits(d);
                        result.Dispose();
                        throw new InvalidDataException("Arquivo de cursor inválido.");
                    }
                    blue = b[c]; green = b[c + 1]; red = b[c + 2];
                    // With the AND bit set and colour index 1, a monochrome cursor inverts the
                    // screen; ARGB cannot express that, so the pixel is drawn opaque mid-grey.
                    if (andBit && bits == 1 && index == 1)
                    {
                        blue = red = green = 0x80;
                        maskAlpha = 255;
                    }
                    px[dst + 3] = maskAlpha;
                }
                px[dst + 0] = blue;
                px[dst + 1] = green;
                px[dst + 2] = red;
            }
        }
        // A 32-bit image whose alpha is zero everywhere is treated as having no alpha channel, and
        // its alpha is rebuilt from the AND mask.
        if (bits == 32 && !hasAlpha)
        {
            for (int ry = 0; ry < h; ry++)
                for (int x = 0; x < w; x++)
                {
                    long m = maskStart + (long)(h - 1 - ry) * maskStride;
                    bool andBit = m + (x >> 3) < b.Length
                        && (b[(int)(m + (x >> 3))] & (0x80 >> (x & 7))) != 0;
                    px[ry * d.Stride + x * 4 + 3] = andBit ? (byte)0 : (byte)255;
                }
        }
        // px was laid out with d.Stride, so a single copy fills every locked row.
        Marshal.Copy(px, 0, d.Scan0, px.Length);
        result.UnlockBits(d);
        return result;
    }
}
