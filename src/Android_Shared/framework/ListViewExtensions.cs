/*
 * Turns a ListView's checked-state map into a plain list of the checked positions.
 */
using System;
using System.Collections.Generic;
using Android.Widget;

namespace com.lanvoto.app
{
	public static class ListViewExtensions
	{
		/// <summary>
		/// The positions of the checked items, in order
		/// </summary>
		public static List<int> CheckedItemPositionsList(this ListView listView)
		{
			var result = new List<int>();
			var checkedPositions = listView.CheckedItemPositions;
			if (checkedPositions == null)
				return result;
			// The map can keep false entries for items that were checked and then unchecked, so
			// only true ones count; keys come in ascending order.
			for (int i = 0; i < checkedPositions.Size(); i++)
			{
				if (checkedPositions.ValueAt(i))
					result.Add(checkedPositions.KeyAt(i));
			}
			return result;
		}
	}
}
