#define TRACE
using System;
using System.Diagnostics;

static partial class BeatAnalyzer
{
	/// <summary>
	/// Builds a histogram of the distances between note onsets and picks its densest intervals.
	/// </summary>
	/// <param name="items">Note list object.</param>
	public static void AnalyzeIntervals(ItemList items)
	{
		// Build the histogram
		const int distanceTotal = 2500;
		// Each cell counts onset gaps of one millisecond, covering gaps from 0 up to 2499 ms.
		int[] histogram = new int[distanceTotal];
		int index;
		for (index = 0; index < distanceTotal; index++)
		{
			histogram[index] = 0;
		}

		// Перебираем начала всех нот
		ItemCursor<NoteEvent> outer = items.GetCursor();
		while (outer.HasNext())
		{
			NoteEvent current = outer.Next();

			// Расчёт межзвуковых расстояний
			ItemCursor<NoteEvent> inner = items.GetCursor();
			NoteEvent other = inner.Next();
			while (other != current)
			{
				other = inner.Next();
			}
			while (inner.HasNext())
			{
				other = inner.Next();
				// Gaps are rounded to whole milliseconds. For example, 0.5004 s becomes 500.
				int distance = (int)System.Math.Round((current.Time - other.Time) * 1000);
				// The scan stops at the first gap of 2500 ms or more.
				if (distance >= distanceTotal)
				{
					break;
				}
				histogram[distance]++;
			}
		}

		// Ищем в построенной гистограмме интервал с наибольшей суммой. Как только такой интервал
		// найден, мы запоминаем его, обнуляем его ячейки, а затем начинаем искать вновь.
		const int peakTotal = 10;
		int[] peakCenters = new int[peakTotal];
		int[] peakWeights = new int[peakTotal];
		for (int peak = 0; peak < peakTotal; peak++)
		{
			// Вычисляем суммы
			int sum = 0;
			int best = 0;
			int bestStart = 0;

			// Определяем первый элемент интервала
			int end = 70;
			int start = end;
			while (end < distanceTotal)
			{
				if (end >= WindowEnd(start))
				{
					// Отнимание
					sum -= histogram[start++];
				}
				else
				{
					// Добавление
					sum += histogram[end++];

					// Узнать, является ли данный интервал наибольшим
					if (sum > best)
					{
						best = sum;
						bestStart = start;
					}
				}
			}

			// Если максимум нулевой, значит не получен ни один интервал.
			if (best == 0)
			{
				return;
			}

			// Узнать конец интервала
			end = WindowEnd(bestStart);

			// Если превышена граница гистограммы, обрезать
			if (end > distanceTotal)
			{
				end = distanceTotal;
			}

			// Вычислим центр интервала
			int weight = sum = 0;
			start = bestStart;
			for (; start < end; start++)
			{
				sum += start * histogram[start];
				weight += histogram[start];

				// Обнулить попавшуюся ячейку
				histogram[start] = 0;
			}

			// Сумма должна совпасть с найденным максимумом
			if (weight != best)
			{
				Trace.WriteLine(StringResolver.Resolve(1448547120));
			}

			// Запомнить интервал
			peakCenters[peak] = sum / weight;
			peakWeights[peak] = weight;
		}
	}

	/// <summary>
	/// Returns the exclusive end of the histogram window starting at <paramref name="start"/>
	/// milliseconds: about 3% of the gap plus 4 ms wide.
	/// </summary>
	private static int WindowEnd(int start)
	{
		return start + start / 32 + 4;
	}
}
