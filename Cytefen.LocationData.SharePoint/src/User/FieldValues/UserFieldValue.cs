/*
 * Exposes one property of a SharePoint user's information object as a read-only field value.
 * ReadValuesFromItem uses reflection to find a public property named after the field's
 * InternalName and caches its value. GetValue and GetDisplayValue both return that cached value,
 * so they yield null until ReadValuesFromItem has found a property. Writing is rejected with
 * NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.Abstraction;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.User.FieldValues
{
	internal class UserFieldValue : ISharePointFieldValue
	{
		private readonly SharePointUserItem _userItem;
		private object _value;

		public UserFieldValue(IField field, SharePointUserItem userItem)
		{
			_userItem = userItem;
			Field = field;
		}


		public IField Field { get; }

		public Task<object> GetDisplayValue()
		{
			return Task.FromResult(_value);
		}

		public Task SetValue(object value)
		{
			throw new NotSupportedException();
		}

		public Task<object> GetValue()
		{
			return Task.FromResult(_value);
		}

		public void ReadValuesFromItem()
		{
			// The name match is case-sensitive, and a null user information object yields no
			// property.
			var propertyInfo = _userItem.SharePointUserInformation?.GetType().GetProperty(Field.InternalName);
			var value = propertyInfo?.GetValue(_userItem.SharePointUserInformation);
			// When no property is found, the earlier cached value is kept rather than cleared.
			if (propertyInfo != null)
			{
				_value = value;
			}
		}

		public (bool CanBeWritten, object Value) GetSharePointWritableValue()
		{
			throw new NotSupportedException();
		}


		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
