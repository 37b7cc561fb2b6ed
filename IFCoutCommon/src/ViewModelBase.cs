/*
 * Base for view models that raises PropertyChanged for a property given either by name or by a
 * lambda such as () => Name, whose member name is read from the expression tree.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace IFCoutCommon
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static string GetPropertyName<T>(Expression<Func<T>> e)
        {
            // A body that is not a plain member access, such as a method call, makes this cast
            // throw.
            var member = (MemberExpression)e.Body;
            return member.Member.Name;
        }

        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(GetPropertyName(propertyExpression));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
