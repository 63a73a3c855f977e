using System;
using System.Data.Common;
using PrineNex.Common.Data.SQL;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class TransientFaultTests
    {
        private class FakeDbException : DbException
        {
        }

        // Job 5: a transient fault is retried until the action succeeds.
        [Fact]
        public void TransientFaultIsRetriedUntilSuccess()
        {
            int calls = 0;
            SQLTransientFaultHandling handling = new SQLTransientFaultHandling(5, TimeSpan.Zero);

            int result = handling.ExecuteAction(() =>
            {
                if (++calls < 3)
                    throw new InvalidOperationException("wrapped", new FakeDbException());
                return 42;
            });

            Assert.Equal(42, result);
            Assert.Equal(3, calls);
        }

        [Fact]
        public void OtherFaultsAndTheLastAttemptAreRethrown()
        {
            int calls = 0;
            SQLTransientFaultHandling handling = new SQLTransientFaultHandling(3, TimeSpan.FromTicks(-1));

            Assert.Throws<ArgumentException>(() => handling.ExecuteAction(() => { calls++; throw new ArgumentException(); }));
            Assert.Equal(1, calls);

            Assert.Throws<FakeDbException>(() => handling.ExecuteAction(() => { calls++; throw new FakeDbException(); }));
            Assert.Equal(4, calls);
        }
    }
}
