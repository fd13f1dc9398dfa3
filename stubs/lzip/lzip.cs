// Stand-in for the lzip zip plugin: hands on to System.IO.Compression (real zip files).
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    // Zips the files (each under its own file name, or the given names); returns 1 on success, -1 if the archive cannot be made, -2 on a failure while writing.
    public static int compress_File_List(int levelOfCompression, string zipArchive, string[] inFilePath, int[] progress = null, bool append = false, string[] fileNames = null, string password = null, bool useBz2 = false)
    {
        CompressionLevel level = levelOfCompression <= 0 ? CompressionLevel.NoCompression
            : levelOfCompression < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
        ZipArchive archive;
        try
        {
            archive = ZipFile.Open(zipArchive, append && File.Exists(zipArchive) ? ZipArchiveMode.Update : ZipArchiveMode.Create);
        }
        catch (Exception)
        {
            return -1;
        }
        try
        {
            using (archive)
            {
                for (int i = 0; i < inFilePath.Length; i++)
                {
                    string entryName = fileNames != null && i < fileNames.Length ? fileNames[i] : Path.GetFileName(inFilePath[i]);
                    archive.CreateEntryFromFile(inFilePath[i], entryName, level);
                    if (progress != null && progress.Length > 0)
                    {
                        progress[0] = i + 1;
                    }
                }
            }
            return 1;
        }
        catch (Exception)
        {
            return -2;
        }
    }

    // Unzips the archive file, or the zip bytes in fileBuffer when given, into outPath, overwriting; returns 1 on success, a negative number on failure.
    public static int decompress_File(string zipArchive, string outPath, int[] progress = null, byte[] fileBuffer = null, int[] proc = null, string password = null)
    {
        try
        {
            Stream stream = fileBuffer != null ? new MemoryStream(fileBuffer) : File.OpenRead(zipArchive);
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                Directory.CreateDirectory(outPath);
                archive.ExtractToDirectory(outPath, true);
                if (progress != null && progress.Length > 0)
                {
                    progress[0] = archive.Entries.Count;
                }
            }
            return 1;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
