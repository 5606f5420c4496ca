using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.User;
using Cytefen.SharePoint.Abstractions.Model;

// ReSharper disable UseDeconstruction

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
	/// <summary>
	/// Provides static methods to construct basic field update values for getting or setting list item metadata.
	/// These methods can be used with the ValueProvider parameter in FieldUpdateValue.
	/// </summary>
	public class UserFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
	{
		/// <inheritdoc />
		[NotNull]
		[ItemNotNull]
		public async Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] ISharePointList targetList,
			[NotNull] IReadOnlyDictionary<string, IField> fieldInformationLookup, [NotNull] IField fieldInformation,
			[NotNull] IRegionalSettings regionalSettings, [CanBeNull] object value)
		{
			// Starts with no value so every branch below either fills FieldValue or throws; the
			// field is always addressed by its internal name.
			var updateValue = new FieldNameAndJsonValue(fieldInformation.InternalName, null);

			// Null and an empty identifier list both clear the field instead of failing.
			if(value == null)
			{
				updateValue.FieldValue = string.Empty;                                   // set to clear the field
				return new[] { updateValue };                                            // return early
			}

			// WEIRD: A little weird that we are pushing the array coercion into the API Coercers.  Since these coercers don't have a complete picture
			if(value is UserInformation userInformation)
			{
				// Wrapping a single user lets it take the same path as a sequence of users.
				value = new[] { userInformation };
			}

			if(value is IEnumerable<UserInformation> users)
			{
				// Users with no e-mail are dropped, so a list of only such users ends up empty and
				// clears the field.
				value = users.Select(ui => ui?.Email).Where(em => !String.IsNullOrWhiteSpace(em));
			}

			if(value is string str)
			{
				value = str.Split(new [] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			}

			if(value is IEnumerable<string> enumerablePrincipalIdentifiers)
			{
				// Materialised once so the sequence is not enumerated again for the count and the
				// lookups.
				List<string> principalIdentifiers = enumerablePrincipalIdentifiers.ToList();

				if(!principalIdentifiers.Any())      // empty array means the user doesnt know who to set it to, our best move is to clear it
				{
					updateValue.FieldValue = string.Empty;                               // set to clear the field
					return new[] { updateValue };                                        // return early
				}

				// Checked before any lookups, so a single-value field with two identifiers fails
				// without sending requests.
				if (!(fieldInformation.AllowMultipleValues) && principalIdentifiers.Count > 1)
				{
					throw new MetadataCoercionException(
						"UserFieldValueCoercer cannot coerce Multiple user values to non-multi-value user-field: " + fieldInformation.InternalName);
				}

				UserOperationProvider userInformationProvider = UserOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(clientProvider);
				// All identifiers are resolved at once; ones that resolve to null are left out
				// silently, so the result can hold fewer keys than were supplied.
				System.Collections.Generic.IEnumerable<string> loginNames =
					from ei in (await Task.WhenAll(principalIdentifiers.Select(pi => userInformationProvider.EnsureUserOrGroup(targetList.ParentWebUrl, pi))).ConfigureAwait(continueOnCapturedContext: false))
					where ei != null
					select ei.LoginName;

				// For example, two login names "a" and "b" give "[{'Key':'a'}, {'Key':'b'}]".
				updateValue.FieldValue = "[" + string.Join(", ", loginNames.Select(ei => $"{{'Key':\'{ei}'}}")) + "]";
				return new[] { updateValue };
			}

			// Reached for any type not turned into a string sequence above, such as a number.
			throw new MetadataCoercionException($"{nameof(UserFieldValueCoercer)} cannot coerce user values from value of Type: {value?.GetType().Name}, value: {value}");
		}
	}
}
