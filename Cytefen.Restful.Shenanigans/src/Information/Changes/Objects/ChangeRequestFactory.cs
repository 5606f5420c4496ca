/*
 * Builds the JSON body for a change query from a ChangeRequest. Its tokens, limit and flags are
 * copied into an anonymous object under a single "query" property tagged with SP.ChangeQuery
 * metadata. Every change-type and object-type flag is then set from the request's two filter
 * arrays. A missing or empty filter array turns on all flags of its group, and null values are
 * left out of the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Objects
{
	internal class ChangeRequestFactory
	{
		public static string Create(ChangeRequest request)
		{
			var filteredObjectTypes = request.ObjectTypesFilterList;
			var filteredTypes = request.ChangeTypeFilterList;
			// A null or zero-length array counts as no filter, so the short-circuit below sets
			// every flag of that group to true. For example, ChangeTypeFilterList = [Add] gives
			// Add true and every other change-type flag false, while an empty
			// ObjectTypesFilterList leaves all object-type flags true.
			var supplyFilteredObjectTypes = filteredObjectTypes != null && filteredObjectTypes.Length > 0;
			var supplyFilteredTypes = filteredTypes != null && filteredTypes.Length > 0;

			var metadata = new { type = "SP.ChangeQuery" };
			// The start token is always wrapped, even when StringValue is null; in that case only
			// its __metadata is written.
			var changeTokenStart = new { __metadata = new { type = "SP.ChangeToken" }, StringValue = request.ChangeTokenStart };
			// A null end token yields null here rather than a wrapper, so the serializer omits
			// ChangeTokenEnd entirely instead of sending a token with no value.
			var changeTokenEnd = request.ChangeTokenEnd == null
				? null
				: new { __metadata = new { type = "SP.ChangeToken" }, StringValue = request.ChangeTokenEnd };

			// Property names of these anonymous types become the JSON keys, so renaming any of
			// them changes the body. A FetchLimit of 0 or less becomes null and is dropped, and a
			// limit of 50 is written as the string "50", not a number.
			var container = new
			{
				query = new
				{
					__metadata = metadata,
					ChangeTokenStart = changeTokenStart,
					ChangeTokenEnd = changeTokenEnd,
					FetchLimit = request.FetchLimit > 0
						? $"{request.FetchLimit}"
						: null,
					IgnoreStartTokenNotFoundError = request.IgnoreStartTokenNotFoundError,
					LatestFirst = request.LatestFirst,
					RecursiveAll = request.RecursiveAll,
					Add = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.Add),
					DeleteObject = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.DeleteObject),
					GroupMembershipAdd = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.GroupMembershipAdd),
					GroupMembershipDelete = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.GroupMembershipDelete),
					Move = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.Move),
					Navigation = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.Navigation),
					Rename = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.Rename),
					Restore = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.Restore),
					RoleAssignmentAdd = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.RoleAssignmentAdd),
					RoleAssignmentDelete = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.RoleAssignmentDelete),
					RoleDefinitionAdd = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.RoleDefinitionAdd),
					RoleDefinitionDelete = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.RoleDefinitionDelete),
					RoleDefinitionUpdate = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.RoleDefinitionUpdate),
					SystemUpdate = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.SystemUpdate),
					Update = !supplyFilteredTypes || filteredTypes.Contains(ChangeRequestType.Update),
					Alert = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Alert),
					ContentType = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.ContentType),
					Field = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Field),
					File = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.File),
					Folder = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Folder),
					Group = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Group),
					Item = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Item),
					List = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.List),
					SecurityPolicy = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.SecurityPolicy),
					Site = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Site),
					User = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.User),
					View = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.View),
					Web = !supplyFilteredObjectTypes || filteredObjectTypes.Contains(ChangeObjectType.Web)
				}
			};

			// Ignoring nulls is what removes the null FetchLimit and ChangeTokenEnd. The boolean
			// flags are never null, so they are always written.
			var serialized = JsonConvert.SerializeObject(container, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
			return serialized;
		}
	}
}
