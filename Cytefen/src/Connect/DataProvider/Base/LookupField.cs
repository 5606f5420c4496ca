/*
 * Field with a list of lookup choices, joining Field and ILookupField.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.DataProvider.Base
{
	public class LookupField : Field, ILookupField
	{
		public List<ILookupChoice> LookupChoices { get; set; }
	}
}
