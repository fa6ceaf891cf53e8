/*
 * Contracts for the data-binding layer. Bindings attach to a source object, data contexts own
 * lists of bindings, collection views filter and sort their items, and view factories create and
 * release GameObjects for items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.DataBinding
{
    public interface IBinding
    {
        bool IsBound { get; }
        void Bind(object source);
        void Unbind();
    }

    public interface ICollectionView
    {
        event Action ViewChanged;
        int Count { get; }
        Predicate<object> Filter { get; set; }
        /// <summary>
        /// Sort takes two items and returns an int, in the shape of a comparison: a negative, zero
        /// or positive result puts the first item before, level with or after the second.
        /// </summary>
        Func<object, object, int> Sort { get; set; }
        void Refresh();
    }

    public interface ICollectionViewItem
    {
        int Index { get; set; }
    }

    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public interface IDataContext
    {
        object Source { get; set; }
        bool IsBound { get; }
        List<IBinding> BindingList { get; }
        void AddBinding(IBinding binding);
        void AddBinding(IEnumerable<IBinding> bindings);
        void RemoveBinding(IBinding binding);
        void RemoveBinding(IEnumerable<IBinding> bindings);
    }

    /// <summary>
    /// IDynamicViewFactory declares the same create and release members as IViewFactory without
    /// inheriting from it. An IDynamicViewFactory is therefore not assignable to IViewFactory
    /// unless a class implements both.
    /// </summary>
    public interface IDynamicViewFactory
    {
        GameObject CreateViewItem();
        void ReleaseViewItem(GameObject view);
        List<int> GetDynamicList();
        void RefreshView();
    }

    public interface INotifyCollectionChanged
    {
        event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;
    }

    public interface INotifyPropertyChanged
    {
        event Action<object, string> PropertyChanged;
    }

    public interface IValueConverter
    {
        string Name { get; }
        object Convert(object value, Type targetType);
        object ConvertBack(object value, Type targetType);
    }

    public interface IViewFactory
    {
        GameObject CreateViewItem();
        void ReleaseViewItem(GameObject view);
    }

    public enum NotifyCollectionChangedAction
    {
        Add = 0,
        Remove = 1,
        Replace = 2,
        Move = 3,
        Reset = 4,
    }
}
