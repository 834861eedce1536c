using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The stand-in writes its debug log to stderr; Capture sends that to a file while the calls run
/// and returns its lines.
/// </summary>
static class StandInLog
{
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int fd, int fd2);
    [DllImport("libc")] static extern int close(int fd);

    public static string[] Capture(Action calls)
    {
        string path = Path.GetTempFileName();
        int saved = dup(2);
        using (FileStream log = new FileStream(path, FileMode.Create)) {
            dup2((int)log.SafeFileHandle.DangerousGetHandle(), 2);
            try {
                calls();
            } finally {
                dup2(saved, 2);
                close(saved);
            }
        }
        string[] lines = File.ReadAllLines(path);
        File.Delete(path);
        return lines;
    }
}
