// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.ViewModelBase), written from this project's callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Telerik.Windows.Controls
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises PropertyChanged for the property the lambda reads, e.g. () => this.Companies.</summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression.Body as MemberExpression
                ?? throw new ArgumentException("The expression must read a property.", nameof(propertyExpression));
            OnPropertyChanged(member.Member.Name);
        }
    }
}
