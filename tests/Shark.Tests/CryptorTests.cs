/*
 * Hashes one text on eight threads at once, 5000 times each, and counts every result that differs
 * from a hash taken before the threads start. Any state shared between concurrent calls would show
 * up as a non-zero count.
 */
using System.Linq;
using System.Threading;
using Shark.Common;
using Xunit;

namespace Shark.Tests
{
    public class CryptorTests
    {
        [Fact]
        public void ThreadsHashingAtOnceGetTheHashOfTheTextAlone()
        {
            string text = typeof(Shark.Networking.Communicator).AssemblyQualifiedName;
            string alone = Cryptor.ToMD5(text);
            int wrong = 0;
            Thread[] threads = Enumerable.Range(0, 8).Select(t => new Thread(() =>
            {
                for (int i = 0; i < 5000; i++)
                    if (Cryptor.ToMD5(text) != alone)
                        Interlocked.Increment(ref wrong);
            })).ToArray();
            foreach (Thread thread in threads)
                thread.Start();
            foreach (Thread thread in threads)
                thread.Join();
            Assert.Equal(0, wrong);
        }
    }
}
