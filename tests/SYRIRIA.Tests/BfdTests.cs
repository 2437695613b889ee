/*
 * Checks that a Bfd opens a temporary file, prints its path to standard output and closes it
 * again. After the file is deleted, a second Bfd has to throw with the error text shown.
 */
using System;
using System.IO;
using Xunit;

namespace SYRIRIA.Tests
{
    public class BfdTests
    {
        [Fact]
        public void Bfd_OpensAFilePrintsItsNameAndClosesIt_OrThrowsLibbfdsError()
        {
            string path = Path.GetTempFileName();
            TextWriter stdout = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                new Bfd(path, null);
                // Lists this process's open descriptors under Linux's /proc; none may still point
                // at the file.
                Assert.DoesNotContain(Directory.GetFiles("/proc/self/fd"), fd => new FileInfo(fd).LinkTarget == path);
            }
            finally
            {
                Console.SetOut(stdout);
                File.Delete(path);
            }

            Assert.Equal(path + Environment.NewLine, captured.ToString());
            Exception e = Assert.Throws<Exception>(() => new Bfd(path, null));
            Assert.Equal("No such file or directory", e.Message);
        }
    }
}
