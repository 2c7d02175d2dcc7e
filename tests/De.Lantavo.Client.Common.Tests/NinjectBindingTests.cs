/*
 * Checks the ToTarget binding extension. The selector receives the requested service type. When it
 * returns true, the binding goes through the configure callback to a Service singleton; when it
 * returns false, the binding resolves to the given fallback instance.
 */
using System;
using De.Lantavo.Client.Common;
using Ninject;
using Xunit;

namespace De.Lantavo.Client.Common.Tests
{
    public class NinjectBindingTests
    {
        public interface IService { }

        public class Service : IService { }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ToTargetBindsTargetOrFallback(bool selected)
        {
            var fallback = new Service();
            Type seen = null;
            using (var kernel = new StandardKernel())
            {
                // The selector records the type it is handed before answering, so the test can see
                // that it is called with IService.
                kernel.Bind<IService>().ToTarget(t => (seen = t) != null && selected, fallback, c => c.To<Service>().InSingletonScope());
                var resolved = kernel.Get<IService>();

                Assert.Equal(typeof(IService), seen);
                Assert.IsType<Service>(resolved);
                Assert.Equal(!selected, ReferenceEquals(fallback, resolved));
            }
        }
    }
}
