/// <summary>
/// Обеспечивает доступ к данным последовательности нот.
/// </summary>
sealed class ItemList
{
	/// <summary>
	/// Items are kept in the order they were added. Nothing here sorts them by time.
	/// </summary>
	public System.Collections.Generic.LinkedList<NoteEvent> Items;


	#region Constructors

	/// <summary>Инициализирует новый экземпляр класса <see cref="ItemList"/>
	/// как пустую последовательность нот.</summary>
	public ItemList()
	{
		Items = new System.Collections.Generic.LinkedList<NoteEvent>();
	}


	/// <summary>Инициализирует новый экземпляр класса <see cref="ItemList"/> как
	/// копию последовательности нот, указанной параметром <paramref name="source"/>.</summary>
	public ItemList(ItemList source) : this()
	{
		// Items go in through AddItem, so the copy keeps the source's order.
		System.Collections.Generic.IEnumerator<NoteEvent> enumerator = source.GetItemEnumerator();
		while (enumerator.MoveNext())
		{
			AddItem(enumerator.Current);
		}
	}


	/// <summary>Инициализирует новый экземпляр класса <see cref="ItemList"/> как
	/// последовательность нот, указанных в массиве <paramref name="items"/>.</summary>
	public ItemList(NoteEvent[] items) : this()
	{
		for (int index = 0; index < items.Length; index++)
		{
			AddItem(items[index]);
		}
	}

	#endregion


	#region Добавление нот

	/// <summary>
	/// These static fields are shared by every ItemList instance and by every subclass.
	/// </summary>
	protected static bool IsPaused;
	protected static double ElapsedSeconds;
	protected static int FrameRate = 480;
	protected static int SampleLimit = 500000;
	protected static double TotalLength;
	protected static bool IsLooping;
	protected static bool IsMuted;


	public void AddItem(NoteEvent item)
	{
		Items.AddLast(item);
	}


	public void AddRange(ItemList other)
	{
		foreach (NoteEvent item in other.Items)
		{
			Items.AddLast(item);
		}
	}


	public ItemCursor<NoteEvent> GetCursor()
	{
		return new ItemCursor<NoteEvent>(Items);
	}

	#endregion


	#region Обеспечение доступа к данным

	/// <summary>Возвращает перечислитель нот.</summary>
	/// <returns>Перечислитель нот.</returns>
	public System.Collections.Generic.IEnumerator<NoteEvent> GetItemEnumerator()
	{
		return Items.GetEnumerator();
	}


	/// <summary>Определяет количество нот в последовательности нот.</summary>
	/// <returns>Количество нот.</returns>
	public int GetItemCount()
	{
		return Items.Count;
	}


	/// <summary>Возвращает все ноты последовательности нот.</summary>
	/// <returns>Массив нот.</returns>
	public NoteEvent[] ToArray()
	{
		// Kind 0 means "all kinds", so this returns every note in list order.
		return FilterByKind(0);
	}


	/// <summary>Определяет времена начал всех нот в последовательности нот.</summary>
	/// <returns>Массив начал.</returns>
	public double[] GetValues()
	{
		// The array length equals Count, and each note's Time is stored at the same index as the
		// note's position in the list.
		double[] values = new double[Items.Count];
		int index = 0;
		foreach (NoteEvent item in Items)
		{
			values[index] = item.Time;
			index++;
		}
		return values;
	}


	/// <summary>Возвращает ноты определённого вида в последовательности нот.</summary>
	/// <param name="kind">Вид возвращаемых нот. Если указано значение 0, возвращаются
	/// ноты всех видов.</param>
	/// <returns>Массив нот.</returns>
	public NoteEvent[] FilterByKind(int kind)
	{
		// The first pass only counts matches, so the result array can be allocated at its exact
		// size. Because 0 stands for "all", kind 0 can never select only notes whose Status is 0.
		int count = 0;
		foreach (NoteEvent item in Items)
		{
			if (kind == 0 || item.Status == kind)
			{
				count++;
			}
		}
		{
			NoteEvent[] result = new NoteEvent[count];
			int position = 0;
			foreach (NoteEvent item in Items)
			{
				if (kind == 0 || item.Status == kind)
				{
					result[position++] = item;
				}
			}
			return result;
		}
	}
	#endregion
}
