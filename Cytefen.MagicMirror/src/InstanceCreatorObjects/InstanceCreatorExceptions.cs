/*
 * Exceptions raised while creating instances and coercing values, each carrying the reflected
 * constructor, type or property name it failed on so a handler can inspect it. All of them derive
 * from InstanceCreatorException; only PropertyNotFoundException takes no inner exception.
 */
using System;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.InstanceCreatorObjects
{
	public class CoerceArgumentsException : InstanceCreatorException
	{
		public CoerceArgumentsException(ConstructorDetails constructorDetails, string message = null, Exception innerException = null) : base(message, innerException)
		{
			ConstructorDetails = constructorDetails;
		}

		[NotNull]
		public ConstructorDetails ConstructorDetails { get; }
	}

	public class CoerceValueTypeException : InstanceCreatorException
	{
		public CoerceValueTypeException(TypeDetails typeDetails, object value, string message = null, Exception innerException = null) : base(message, innerException)
		{
			TypeDetails = typeDetails;
			Value = value;
		}

		[NotNull]
		public TypeDetails TypeDetails { get; }

		/// <summary>
		/// The input that could not be coerced, which may itself be null.
		/// </summary>
		public object Value { get; }
	}

	public class CouldNotCreateInstanceException : InstanceCreatorException
	{
		/// <summary>
		/// The message is prefixed with the type name: FullName "A.B" and message "x" give "Failed
		/// to create instance of: A.B. x". The ?. makes a null typeDetails leave the name blank
		/// instead of throwing.
		/// </summary>
		public CouldNotCreateInstanceException([NotNull]TypeDetails typeDetails, string message = null, Exception innerException = null) : base($"Failed to create instance of: {typeDetails?.FullName}. {message}", innerException)
		{
			TypeDetails = typeDetails;
		}

		[NotNull]
		public TypeDetails TypeDetails { get; }
	}

	public class PropertyNotFoundException : InstanceCreatorException
	{
		public PropertyNotFoundException([NotNull]TypeDetails typeDetails, [NotNull]string propertyName, string message = null) : base(message)
		{
			TypeDetails = typeDetails;
			PropertyName = propertyName;
		}

		[NotNull]
		public TypeDetails TypeDetails { get; }

		[NotNull]
		public string PropertyName { get; }
	}
}
