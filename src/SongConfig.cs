/*
 * Loads, edits and saves a song's mark file in the data folder. Its first line holds the SongState
 * flags as a number, and each later line is either a bare position (plainMarks) or a position, a
 * space and a kind name (Marks). SetState, AddMark, ReplaceMark and RemoveMark change the state or
 * Marks and set dirty; Save writes the state, then both kinds of line merged by position, and
 * clears dirty. Equality and hashing go by Name, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

sealed partial class SongConfig
{
	public readonly string Name;
	private SongState state;


	/// <summary>
	/// Orders by Position alone, so List.Sort treats two entries at one position as equal whatever
	/// their kinds.
	/// </summary>
	public struct ChartEntry : System.IComparable<ChartEntry>
	{
		public int Position;
		public ChartKind Kind;

		public int CompareTo(ChartEntry other)
		{
			return this.Position.CompareTo(other.Position);
		}
	}

	[Flags]
	public enum SongState : uint
	{
		Option1 = 1,
		Option2 = 2,
		Option3 = 4,
		Option4 = 8
	}

	public enum ChartKind
	{
		Stop,
		CanPrelude,
		NeedPrelude,
		Dance,
		CalmDance,
		SuperDance,
		/// <summary>
		/// Follows the six real kinds, so its value, 6, equals their count; KindName returns null
		/// for it.
		/// </summary>
		MarkKindTotal
	}


	/// <summary>
	/// Set by each edit method through MarkDirty and cleared only when Save finishes without an
	/// exception.
	/// </summary>
	private bool dirty;

	/// <summary>
	/// Filled from lines without a space or from the second constructor; nothing here edits them
	/// afterwards, and Save writes them back as bare numbers.
	/// </summary>
	private readonly System.Collections.Generic.List<int> plainMarks = new System.Collections.Generic.List<int>();

	public readonly System.Collections.Generic.List<ChartEntry> Marks = new System.Collections.Generic.List<ChartEntry>();


	#region Constructors

	public SongConfig(string name)
	{
		Name = name;
		// Reads the same file Save writes; a missing file throws, and an empty file gives a null
		// first line that uint.Parse rejects.
		using (System.IO.StreamReader reader = new System.IO.StreamReader(System.IO.Path.Combine(Launcher.DataFolder, name + StringResolver.Resolve(1448547991))))
		{
			state = (SongState)uint.Parse(reader.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);
			while (true)
			{
				string line = reader.ReadLine();
				if (line == null)
				{
					break;
				}
				// The first space splits the line: with none, the whole line must parse as a
				// position; otherwise the text before it is the position and the trimmed rest
				// names the kind.
				int space = line.IndexOf(' ');
				if (space == -1)
				{
					plainMarks.Add(int.Parse(line, System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					ChartEntry entry = new ChartEntry();
					entry.Position = int.Parse(line.Substring(0, space), System.Globalization.CultureInfo.InvariantCulture);
					bool known = false;
					string kindText;
					if ((kindText = line.Substring(space + 1).Trim()) != null)
					{
						// Built on first use and kept in a static field, so later instances reuse
						// the same table.
						if (NameIndexCache.Names == null)
						{
							var names = new Dictionary<string, int>(6);
							names.Add(StringResolver.Resolve(1448547599), 0);
							names.Add(StringResolver.Resolve(1448547588), 1);
							names.Add(StringResolver.Resolve(1448547691), 2);
							names.Add(StringResolver.Resolve(1448547705), 3);
							names.Add(StringResolver.Resolve(1448547701), 4);
							names.Add(StringResolver.Resolve(1448547653), 5);
							NameIndexCache.Names = names;
						}
						// Each name maps to 0 to 5, and the switch picks the enum member with that
						// value; a name not in the table leaves known false.
						if (NameIndexCache.Names.TryGetValue(kindText, out int index))
						{
							known = true;
							switch (index)
							{
								case 0:
									entry.Kind = ChartKind.Stop;
									break;
								case 1:
									entry.Kind = ChartKind.CanPrelude;
									break;
								case 2:
									entry.Kind = ChartKind.NeedPrelude;
									break;
								case 3:
									entry.Kind = ChartKind.Dance;
									break;
								case 4:
									entry.Kind = ChartKind.CalmDance;
									break;
								case 5:
									entry.Kind = ChartKind.SuperDance;
									break;
								default:
									known = false;
									break;
							}
						}
					}
					if (!known)
					{
						// An unknown kind name makes the whole load fail, so no partly read
						// instance is returned.
						throw new System.FormatException(StringResolver.Resolve(1448547668));
					}
					Marks.Add(entry);
				}
			}
		}
	}


	public SongConfig(string name, System.Collections.Generic.IEnumerable<int> positions)
	{
		Name = name;
		// 15 is 1|2|4|8, so a new song starts with all four SongState flags set.
		state = (SongState)15;
		plainMarks.AddRange(positions);
	}
	#endregion


	#region Public members

	public SongState GetState()
	{
		return state;
	}


	public void SetState(SongState value)
	{
		// Setting the same flags again returns early and leaves the dirty flag as it was.
		if (state == value)
		{
			return;
		}
		state = value;
		MarkDirty();
	}
	
	public bool IsDirty()
	{
		return dirty;
	}


	public string GetFilePath()
	{
		return System.IO.Path.Combine(Launcher.DataFolder, Name + StringResolver.Resolve(1448547994));
	}

	#endregion


	#region Управление нотами выбранной композиции


	public static string KindName(ChartKind kind)
	{
		switch (kind)
		{
			case ChartKind.Stop: return AppResources.StopName();
			case ChartKind.CanPrelude: return AppResources.CanPreludeName();
			case ChartKind.NeedPrelude: return AppResources.NeedPreludeName();
			case ChartKind.Dance: return AppResources.DanceName();
			case ChartKind.CalmDance: return AppResources.CalmDanceName();
			case ChartKind.SuperDance: return AppResources.SuperDanceName();
			default: return null;
		}
	}


	/// <summary>
	/// Appending and then sorting keeps Marks in Position order after each add; List.Sort is not
	/// stable, so marks sharing a position may swap places.
	/// </summary>
	public void AddMark(int position, ChartKind kind)
	{
		ChartEntry entry;
		entry.Position = position;
		entry.Kind = kind;
		Marks.Add(entry);
		Marks.Sort();
		MarkDirty();
	}


	public void ReplaceMark(int oldPosition, int newPosition, ChartKind kind)
	{
		// Takes the first mark at oldPosition; if none exists the index is -1 and the indexer
		// throws ArgumentOutOfRangeException before anything changes.
		int index = IndexOfMark(oldPosition);
		ChartEntry entry;
		entry.Position = newPosition;
		entry.Kind = kind;
		Marks[index] = entry;
		// Kind plays no part in the order, so re-sorting is needed only when the position moved.
		if (newPosition != oldPosition)
		{
			Marks.Sort();
		}
		MarkDirty();
	}


	public void RemoveMark(int position)
	{
		// Removes the first mark at that position; an absent position gives -1 and RemoveAt throws
		// ArgumentOutOfRangeException.
		Marks.RemoveAt(IndexOfMark(position));
		MarkDirty();
	}

	#endregion


	#region Save section

	public void MarkDirty()
	{
		dirty = true;
	}


	/// <summary>
	/// Linear search by exact Position, returning the first match or -1.
	/// </summary>
	private int IndexOfMark(int position)
	{
		for (int index = 0; index < Marks.Count; index++)
		{
			if (Marks[index].Position == position)
			{
				return index;
			}
		}
		return -1;
	}


	public void Save()
	{
		using (System.IO.StreamWriter writer = new System.IO.StreamWriter(System.IO.Path.Combine(Launcher.DataFolder, Name + StringResolver.Resolve(1448547991))))
		{
			// Written as the unsigned number the first constructor parses back.
			writer.WriteLine((uint)state);
			var keys = new System.Collections.Generic.List<SortKey>();
			SortKey markKey;
			foreach (ChartEntry entry in Marks)
			{
				markKey.SortTime = entry.Position;
				// The kind goes out as its enum member name, while plain positions below get a
				// null KindName, which marks them as bare lines.
				markKey.KindName = entry.Kind.ToString();
				keys.Add(markKey);
			}
			SortKey plainKey;
			foreach (int position in plainMarks)
			{
				plainKey.SortTime = position;
				plainKey.KindName = null;
				keys.Add(plainKey);
			}
			// The insertion sort is stable, so at equal times the marks, added first, stay ahead
			// of plain positions; a mark at 5 and a plain position at 3 come out as 3, then 5.
			InsertionSort<SortKey>(keys, CompareKeys);
			foreach (SortKey key in keys)
			{
				if (key.KindName == null)
				{
					writer.WriteLine(key.SortTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					writer.WriteLine(StringResolver.Resolve(1448549041), key.SortTime.ToString(System.Globalization.CultureInfo.InvariantCulture), key.KindName);
				}
			}
		}
		// Reached only after the writer is disposed without an exception, so a failed write leaves
		// the song dirty.
		dirty = false;
	}


	private struct SortKey
	{
		public int SortTime;
		public string KindName;
	}


	/// <summary>Удаляет файлы выбранной композиции.</summary>
	public void DeleteFiles()
	{
		// Each delete has its own try block, so a failure on the first file does not skip the
		// second; errors are discarded.
		try
		{
			System.IO.File.Delete(System.IO.Path.Combine(Launcher.DataFolder, Name + StringResolver.Resolve(1448547991)));
		}
		catch (System.Exception)
		{
		}
		try
		{
			System.IO.File.Delete(System.IO.Path.Combine(Launcher.DataFolder, Name + StringResolver.Resolve(1448547994)));
		}
		catch (System.Exception)
		{
		}
	}

	#endregion


	#region Вспомогательная функция List.IList


	// Using insertion sort for sorting small arrays
	private static void InsertionSort<T>(System.Collections.Generic.IList<T> list, System.Comparison<T> comparison)
	{
		if (list == null)
		{
			throw new System.ArgumentNullException(StringResolver.Resolve(1448548995));
		}
		if (comparison == null)
		{
			throw new System.ArgumentNullException(StringResolver.Resolve(1448549016));
		}
		int count = list.Count;
		// Each item from the second on lets larger predecessors shift one slot right and then
		// drops into the gap; comparing with > 0 keeps equal items in their original order, so
		// [5a, 3, 5b] becomes [3, 5a, 5b].
		for (int current = 1; current < count; current++)
		{
			T item = list[current];
			int previous = current - 1;
			while (previous >= 0 && comparison(list[previous], item) > 0)
			{
				list[previous + 1] = list[previous];
				previous--;
			}
			list[previous + 1] = item;
		}
	}
	#endregion


	#region Members of System.Object


	/// <summary>Returns a string that represents the current object.</summary>
	/// <returns>A string that represents the current object.</returns>
	public override string ToString()
	{
		return Name;
	}


	/// <summary>Determines whether the specified object is equal to the current object.</summary>
	/// <param name="obj">The object to compare with the current object.</param>
	/// <returns>
	/// 	<see langword="true"/> if the specified object is equal to the current object; otherwise, <see langword="false"/>.
	/// </returns>
	public override bool Equals(object obj)
	{
		SongConfig other = obj as SongConfig;
		if (other == null)
		{
			return false;
		}
		// Names equal under the invariant culture, ignoring case, count as one song; GetHashCode
		// uses the same comparer, so equal objects hash alike in dictionaries and sets.
		return System.StringComparer.InvariantCultureIgnoreCase.Equals(Name, other.Name);
	}


	/// <summary>Serves as a hash function for a particular type.</summary>
	/// <returns>
	/// A hash code for the current <see cref="T:System.Object"/>.
	/// </returns>
	public override int GetHashCode()
	{
		return System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name);
	}


	private static int CompareKeys(SortKey left, SortKey right)
	{
		return left.SortTime.CompareTo(right.SortTime);
	}
	#endregion
}


sealed class NameIndexCache
{
	/// <summary>
	/// Shared by every SongConfig; null until some instance reads its first line with a kind name.
	/// </summary>
	internal static System.Collections.Generic.Dictionary<string, int> Names;
}
