/*
 * Checks the AllowedByAuthentication filter on single list entries and on sequences of them. A
 * private entry passes only for the user whose id equals its UserId, an entry that is not private
 * passes for anyone, and a null container or one without a user acts as user 0.
 */
using System.Linq;
using De.Lantavo.Client.Common;
using De.Lantavo.Common.Model;
using Xunit;

namespace De.Lantavo.Client.Common.Tests
{
    public class AuthenticationFilterTests
    {
        private sealed class Entry : ILantavoListEntry
        {
            public bool IsPrivate { get; set; }
            public int UserId { get; set; }
        }

        private static LantavoAuthenticationContainer As(int id) => new LantavoAuthenticationContainer { User = new LantavoUser { Id = id } };

        [Fact]
        public void PrivateEntriesPassOnlyForTheirOwner()
        {
            var shared = new Entry { UserId = 5 };
            var mine = new Entry { IsPrivate = true, UserId = 7 };
            var theirs = new Entry { IsPrivate = true, UserId = 5 };

            Assert.True(mine.AllowedByAuthentication(As(7)));
            Assert.False(theirs.AllowedByAuthentication(As(7)));
            // The shared entry passes although user 5 owns it, because it is not private, and the
            // filtered sequence keeps the input order.
            Assert.Equal(new ILantavoListEntry[] { shared, mine }, new ILantavoListEntry[] { shared, mine, theirs }.AllowedByAuthentication(As(7)).ToArray());
        }

        [Theory]
        [InlineData(true, 0, true)]
        [InlineData(true, 3, false)]
        public void WithoutAuthenticationTheUserIsZero(bool isPrivate, int owner, bool expected)
        {
            var entry = new Entry { IsPrivate = isPrivate, UserId = owner };
            // A null container and one with no user must give the same result, so a private entry
            // owned by 0 passes and one owned by 3 does not.
            foreach (var authentication in new[] { null, new LantavoAuthenticationContainer() })
            {
                Assert.Equal(expected, entry.AllowedByAuthentication(authentication));
                Assert.Equal(expected ? 1 : 0, new ILantavoListEntry[] { entry }.AllowedByAuthentication(authentication).Count());
            }
        }

        [Fact]
        public void ListUsesTheUserAtCallTime()
        {
            var authentication = As(7);
            var result = new ILantavoListEntry[] { new Entry { IsPrivate = true, UserId = 7 } }.AllowedByAuthentication(authentication);
            // The result still holds one entry when it is enumerated after the user is cleared, so
            // the filter reads the user id when it is called, not later.
            authentication.User = null;
            Assert.Single(result);
        }
    }
}
