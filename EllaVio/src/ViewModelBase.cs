using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace EllaVio
{
   /// <summary>
   /// Base for view models that raise PropertyChanged for bound properties.
   /// </summary>
   public abstract class ViewModelBase : INotifyPropertyChanged
   {
      protected ViewModelBase()
      {
      }

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      ///   Gets the name of the property.
      /// </summary>
      public static string GetPropertyName<T>(Expression<Func<T>> e)
      {
         // The lambda body must be a member access. For example, () => Name gives "Name", while a
         // call or a conversion throws InvalidCastException.
         var member = (MemberExpression)e.Body;
         return member.Member.Name;
      }

      /// <summary>
      ///   Raises a PropertyChanged event for the property that is defined
      ///   by the given expression.
      /// </summary>
      /// <typeparam name="T"> The type of the property. </typeparam>
      /// <param name="propertyExpression"> The expression. </param>
      protected virtual void RaisePropertyChanged<T>(
          Expression<Func<T>> propertyExpression)
      {
         RaisePropertyChanged(GetPropertyName(propertyExpression));
      }

      /// <summary>
      ///   Raises a PropertyChanged event for the given property name.
      /// </summary>
      protected void RaisePropertyChanged(string propertyName)
      {
         // Copied to a local so a handler removed between the check and the call cannot cause a
         // null reference.
         var handler = PropertyChanged;
         if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
      }

   }
}
