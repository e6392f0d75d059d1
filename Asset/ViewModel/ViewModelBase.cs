/*
 * Base for view models: OnPropertyChanged raises PropertyChanged for a given name and does nothing
 * when no handler is attached, and MemberInfoGetting turns a property-reading lambda into that
 * name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace IXVEVO.SCCM.Asset.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static class MemberInfoGetting
        {
            /// <summary>
            /// The name of the property that the expression reads, as in () => IsSaveButtonEnalbed.
            /// </summary>
            public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
            {
                // A lambda whose body is not a plain member access, such as () => x + 1, fails
                // this cast with InvalidCastException.
                return ((MemberExpression)memberExpression.Body).Member.Name;
            }
        }
    }
}
