using System.Collections.Generic;

/// <summary>
/// Walks a linked list from its last item toward its first, so over a time-ordered list it
/// yields the latest item first.
/// </summary>
sealed class ItemCursor<T> {
	private LinkedListNode<T> node;

	public ItemCursor(LinkedList<T> items) {
		node = items.Last;
	}

	/// <summary>Tells whether an item remains.</summary>
	public bool HasNext() {
		return node != null;
	}

	/// <summary>Returns the current item and moves to the one before it.</summary>
	public T Next() {
		T item = node.Value;
		node = node.Previous;
		return item;
	}
}
