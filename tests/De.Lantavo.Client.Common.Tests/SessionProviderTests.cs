/*
 * Checks that LantavoSessionProvider builds session tokens from a secret and a salt taken from
 * LantavoPeriodicChangingSessionSalt, and accepts a token only against a salt it still honours.
 * CheckSessionToken takes the salt by ref. With null it checks against the current salt and writes
 * that salt back on success; a salt already supplied is checked as given. The salt source changes
 * on a timer and raises SessionSaltChanged, and disposing the provider stops those changes.
 */
using System;
using System.Text;
using System.Threading;
using De.Lantavo.Client.Common;
using De.Lantavo.Common;
using Xunit;

namespace De.Lantavo.Client.Common.Tests
{
    public class SessionProviderTests
    {
        private static readonly byte[] Secret = Encoding.UTF8.GetBytes("secret");

        [Fact]
        public void TokensCheckAgainstKnownOrCurrentSalt()
        {
            // The one-hour interval keeps the salt from changing while this test runs.
            var salts = new LantavoPeriodicChangingSessionSalt(TimeSpan.FromHours(1), 2);
            using (var provider = new LantavoSessionProvider(salts))
            {
                var token = provider.CreateActualSessionToken(Secret);
                byte[] salt = null;

                Assert.True(provider.CheckSessionToken(token, Secret, ref salt));
                Assert.Equal(provider.GetSessionSalt(), salt);
                // The salt just written back is now a known salt, and checking against it still
                // passes.
                Assert.True(provider.CheckSessionToken(token, Secret, ref salt));

                byte[] none = null;
                Assert.False(provider.CheckSessionToken(token, Encoding.UTF8.GetBytes("wrong"), ref none));
                // After a failed check the ref salt is left null.
                Assert.Null(none);
                var unknown = new byte[32];
                Assert.False(provider.CheckSessionToken(token, Secret, ref unknown));
            }
        }

        [Fact]
        public void OldSaltPassesUntilItIsNoLongerCurrent()
        {
            // A 200 ms interval lets the salt change twice well within the ten-second wait.
            var salts = new LantavoPeriodicChangingSessionSalt(TimeSpan.FromMilliseconds(200), 2);
            using (var provider = new LantavoSessionProvider(salts))
            using (var done = new ManualResetEventSlim())
            {
                var firstSalt = provider.GetSessionSalt();
                var token = provider.CreateActualSessionToken(Secret);
                var changes = 0;
                var passedAfterOneChange = false;
                provider.SessionSaltChanged += (s, e) =>
                {
                    if (++changes == 1)
                    {
                        var known = firstSalt;
                        // Right after the first change, the token made with the first salt is
                        // still expected to pass with that salt.
                        passedAfterOneChange = provider.CheckSessionToken(token, Secret, ref known);
                    }
                    else
                    {
                        // On the second change the handler calls FinalSalt and releases the wait.
                        salts.FinalSalt();
                        done.Set();
                    }
                };

                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(passedAfterOneChange);

                var old = firstSalt;
                // Two changes later, the old token fails both with the first salt and with the
                // current one.
                Assert.False(provider.CheckSessionToken(token, Secret, ref old));
                byte[] any = null;
                Assert.False(provider.CheckSessionToken(token, Secret, ref any));
                Assert.Null(any);
                // A token made now from the same secret passes, and the current salt is written
                // back into any.
                Assert.True(provider.CheckSessionToken(provider.CreateActualSessionToken(Secret), Secret, ref any));
            }
        }

        [Fact]
        public void DisposeFinishesTheSaltSource()
        {
            var salts = new LantavoPeriodicChangingSessionSalt(TimeSpan.FromMilliseconds(50), 2);
            var provider = new LantavoSessionProvider(salts);
            var raised = 0;
            provider.SessionSaltChanged += (s, e) => raised++;
            provider.Dispose();
            // This salt, read after Dispose, must still be the salt 300 ms later, six intervals
            // on.
            var salt = provider.GetSessionSalt();
            // raised is reset after Dispose so that only events during the sleep count; none are
            // expected.
            raised = 0;

            Thread.Sleep(300);

            Assert.Same(salt, provider.GetSessionSalt());
            Assert.Equal(0, raised);
        }
    }
}
