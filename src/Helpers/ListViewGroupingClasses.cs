/*
 * Provides grouped list sources for list views, where each group is an observable collection of
 * items tagged with a key. The collapsible variant keeps its item sequence aside and shows it only
 * while Expanded is true. It rebuilds its contents on every toggle and raises change notices for
 * Expanded and StateIcon. The plain variant adds its items once, at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public class ListViewCollapsibleGroupingClass<TK, T> : ObservableCollection<T>
    {
        /// <summary>
        /// Kept as given and enumerated again on every expand, so a lazily evaluated sequence is
        /// re-run each time.
        /// </summary>
        private readonly IEnumerable<T> _items;

        /// <summary>
        /// A new group starts collapsed and empty; its items appear only once Expanded is set to
        /// true.
        /// </summary>
        public ListViewCollapsibleGroupingClass(TK key, IEnumerable<T> items)
        {
            try
            {
                _items = items;
                Key = key;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public TK Key { get; private set; }

        private bool _expanded;
        public bool Expanded
        {
            get => _expanded;
            set
            {
                try
                {
                    if (_expanded == value) return;

                    _expanded = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Expanded"));
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(StateIcon)));
                    UpdateItems();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
            }
        }

        public string StateIcon => !Expanded ? "ic_expand_more_black_24dp.png" : "ic_expand_less_black_24dp.png";

        private void UpdateItems()
        {
            try
            {
                // Clearing first and then adding one by one raises a reset followed by one add
                // notice per item.
                Clear();
                if (Expanded)
                {
                    foreach (var item in _items)
                        Add(item);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }

    public abstract class ListViewGroupingClass<TK, T> : ObservableCollection<T>
    {
        public ListViewGroupingClass(TK key, IEnumerable<T> items)
        {
            Key = key;
            // Adding through Items skips the per-item CollectionChanged events that the public Add
            // would raise.
            foreach (var item in items)
                this.Items.Add(item);
        }

        public TK Key { get; private set; }
    }
}
