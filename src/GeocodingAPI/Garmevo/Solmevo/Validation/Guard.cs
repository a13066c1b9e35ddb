using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Garmevo.Solmevo.Validation
{
    /// <summary>
    /// Simple Design by Contract helper class offering validation methods 
    /// for method preconditions.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Argument validation method ensuring the presence of an argument.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotNull(string argumentName, object argumentValue)
        {
            if (argumentValue == null)
                throw new ArgumentNullException(argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring the presence of an argument value.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotEmpty(string argumentName, string argumentValue)
        {
            // The null check runs first, so Length is never read on null. A whitespace-only string
            // passes.
            ArgumentNotNull(argumentName, argumentValue);

            if (argumentValue.Length == 0)
                throw new ArgumentException(string.Format("Argument {0} is empty", argumentName), argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring the presence of an argument value.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotEmpty(string argumentName, Guid argumentValue)
        {
            // The default Guid counts as absent.
            if (argumentValue == Guid.Empty)
                throw new ArgumentException(string.Format("Argument {0} is empty", argumentName), argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring the presence of an argument value.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotEmpty(string argumentName, Guid? argumentValue)
        {
            // A Guid? without a value boxes to null, so ArgumentNotNull rejects it with
            // ArgumentNullException before the Guid.Empty comparison.
            ArgumentNotNull(argumentName, argumentValue);

            if (argumentValue == Guid.Empty)
                throw new ArgumentException(string.Format("Argument {0} is empty", argumentName), argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring the presence of an argument value.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotEmpty(string argumentName, DateTime argumentValue)
        {
            // DateTime.MinValue is default(DateTime), so an unset date is rejected. Every other
            // date passes.
            if (argumentValue == DateTime.MinValue)
                throw new ArgumentException(string.Format("Argument {0} is empty", argumentName), argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring the presence of an argument value.
        /// </summary>
        /// <typeparam name="T">Collection type to validate.</typeparam>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotEmpty<T>(string argumentName, ICollection<T> argumentValue)
        {
            ArgumentNotNull(argumentName, argumentValue);

            // Count is read directly, so the collection is not enumerated.
            if (argumentValue.Count == 0)
                throw new ArgumentException(string.Format("Argument {0} is empty", argumentName), argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring the presence of an argument value.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        [DebuggerStepThrough]
        public static void ArgumentNotEmpty<T>(string argumentName, IEnumerable<T> argumentValue)
        {
            ArgumentNotNull(argumentName, argumentValue);

            // Any() starts enumerating the source. A lazy query runs up to its first element, and
            // a one-shot sequence loses that element for the caller.
            if (!argumentValue.Any())
                throw new ArgumentException(string.Format("Argument {0} is empty", argumentName), argumentName);
        }

        /// <summary>
        /// Argument validation method ensuring a valid argument value.
        /// </summary>
        /// <typeparam name="T">Type to validate.</typeparam>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="argumentValue">Value of the argument.</param>
        /// <param name="argumentValidator">Validator delegate.</param>
        [DebuggerStepThrough]
        public static void ArgumentValid<T>(string argumentName, T argumentValue, Func<T, bool> argumentValidator)
        {
            // Null is rejected before the validator runs, so the validator never receives null.
            // For value types the boxed value is never null, so only the validator decides.
            ArgumentNotNull(argumentName, argumentValue);

            if (!argumentValidator(argumentValue))
                throw new ArgumentException(string.Format("Argument {0} is not valid", argumentName), argumentName);
        }

        /// <summary>
        /// Class validation method ensuring a type has the Serializable attribute.
        /// </summary>
        /// <typeparam name="T">Type to be validated.</typeparam>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ClassSerializable<T>()
        {
            // Because of Conditional("DEBUG"), calls to this method and the evaluation of their
            // arguments are removed unless DEBUG is defined. Release builds never check.
            Type type = typeof(T);

            if (!type.IsSerializable)
            {
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Type {0} is not serializable.", type.Name));
            }
        }

        /// <summary>
        /// Class validation method ensuring the presence of an attribute on a 
        /// type.
        /// </summary>
        /// <typeparam name="TComponent">Type the attribute is expected on.
        /// </typeparam>
        /// <typeparam name="TAttribute">Type of attribute type is expected to 
        /// have.</typeparam>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void HasAttribute<TComponent, TAttribute>()
           where TAttribute : Attribute
        {
            // Type derives from MemberInfo, so the check goes through the overload below. That
            // overload is also conditional on DEBUG.
            Type type = typeof(TComponent);
            Guard.HasAttribute<TAttribute>(type);
        }

        /// <summary>
        /// Class validation method ensuring the presence of an attribute on a 
        /// type.
        /// </summary>
        /// <param name="memberInfo">Attribute provider.</param>
        /// <typeparam name="TAttribute">Type of attribute type is expected to 
        /// have.</typeparam>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void HasAttribute<TAttribute>(MemberInfo memberInfo)
             where TAttribute : Attribute
        {
            // Attributes of a type derived from TAttribute also satisfy the check.
            var attributes = memberInfo.GetCustomAttributes<TAttribute>();
            if (attributes.Any())
                return;

            Type attributeType = typeof(TAttribute);
            // Invariant culture keeps the message identical regardless of the server locale.
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Type {0} does not contain attribute {1}.", memberInfo.Name, attributeType.Name));
        }
    }
}
