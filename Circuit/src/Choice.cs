/*
 * Keeps an ordered list of option strings and tracks which one is selected by index. EditInfo
 * reads that index as its number.
 */
using System;
using System.Collections.Generic;

namespace Circuit
{
	public class Choice
	{
		List<string> _items;
		bool _canAdd;
		int _selectedIndex;

		public Choice()
		{


			_items = new List<string>();
		}

		public Choice(params string[] items)
		{

			_items = new List<string>(items);
		}

		public IList<string> Items {
			get {
				return _items;
			}
		}

		public bool CanAdd {
			get { return this._canAdd; }
			set { this._canAdd = value; }
		}

		public string SelectedItem {
			// An index outside the list, such as -1, gives null instead of throwing.
			get { return _selectedIndex >= 0 && _selectedIndex < _items.Count ? _items[_selectedIndex] : null; }
			set {
				int index = this._items.FindIndex(item => item == value);
				// An item that is not in the list selects the first entry rather than clearing the
				// selection; setting "x" on ["a","b"] gives index 0.
				this._selectedIndex = (index == -1) ? 0 : index;
			}

		

		}
		public int SelectedIndex {
			get { return this._selectedIndex; }
			set { this._selectedIndex = value; }
		}

		public void Add(string item)
		{

			_items.Add(item);
		}

		public void AddRange(IEnumerable<string> items)
		{

			_items.AddRange(items);
		}
		public void Sort()
		{

			// Ordinal compare sorts by character code, so "B" comes before "a". The selected index
			// is not moved, so afterwards it may name a different item.
			this._items.Sort((a, b) => string.Compare(a, b, StringComparison.Ordinal));
		}
	}

}
