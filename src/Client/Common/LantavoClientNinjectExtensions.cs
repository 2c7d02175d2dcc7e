namespace De.Lantavo.Client.Common {
    using System;

    using De.Lantavo.Common;

    using Ninject.Syntax;

    /// <summary>
    ///  Provides conditional binding to a target.
    /// </summary>
    public static class LantavoClientNinjectExtensions {
        /// <summary>
        /// Indicates that the service should be bound to the specified implementation.
        /// </summary>
        /// <param name="bindingToSyntax">The bindingToSyntax instance to operate on.</param>
        /// <param name="selector">The selector to determine whether the target should be bound.</param>
        /// <param name="fallback">The fallback implementation to bind to if the target should not be bound.</param>
        /// <param name="bindToTarget">The binding to apply if the target should be bound.</param>
        /// <typeparam name="T">The service to bind.</typeparam>
        public static void ToTarget<T>(this IBindingToSyntax<T> bindingToSyntax, Func<Type, bool> selector, T fallback, Action<IBindingToSyntax<T>> bindToTarget) {
            if (bindingToSyntax == null) {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => bindingToSyntax));
            }

            if (selector == null) {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => selector));
            }

            // The selector receives the service type T, not an implementation type.
            bindingToSyntax.ToTarget(selector.Invoke(typeof(T)), fallback, bindToTarget);
        }

        /// <summary>
        /// Indicates that the service should be bound to the specified implementation.
        /// </summary>
        /// <param name="bindingToSyntax">The bindingToSyntax instance to operate on.</param>
        /// <param name="selector">Whether the target should be bound.</param>
        /// <param name="fallback">The fallback implementation to bind to if the target should not be bound.</param>
        /// <param name="bindToTarget">The binding to apply if the target should be bound.</param>
        /// <typeparam name="T">The service to bind.</typeparam>
        public static void ToTarget<T>(this IBindingToSyntax<T> bindingToSyntax, bool selector, T fallback, Action<IBindingToSyntax<T>> bindToTarget) {
            if (bindingToSyntax == null) {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => bindingToSyntax));
            }

            // Checked even when selector is false and bindToTarget would not be called.
            if (bindToTarget == null) {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => bindToTarget));
            }
            
            if (selector) {
                bindToTarget(bindingToSyntax);
            }
            else {
                // When the selector is false, the service is bound to the given fallback instance
                // as a constant.
                bindingToSyntax.ToConstant(fallback);
            }
        }
    }
}
