/*
 * A detected note event holding timing, pitch and strength values, plus a stream format pairing a
 * channel count with a rate.
 */
using System;

sealed class NoteEvent : IComparable<NoteEvent>, ICloneable {
	/// <summary>
	/// Fills status, channel and tag with 144, 1 and 0.
	/// </summary>
	public NoteEvent(double time, double frequency, double duration, int bin,
		int frame,
		double amplitude, double gain, int order) :
		this(time, frequency, duration, bin, frame, amplitude, gain, order, 144, 1, 0) {
	}
	public NoteEvent(double time, double frequency, double duration, int bin,
		int frame,
		double amplitude, double gain, int order,
		int status, int channel, int tag) {
		this.Time = time;
		this.Frequency = frequency;
		this.Duration = duration;
		this.Bin = bin;
		this.Frame = frame;
		this.Amplitude = amplitude;
		this.Gain = gain;
		this.Order = order;
		this.Status = status;
		this.Channel = channel;
		this.Tag = tag;
		this.Phase = 0d;
	}

	public double Time, Frequency, Duration, Amplitude, Gain, Phase;
	public int Bin, Frame, Order, Status, Channel, Tag;

	public int CompareTo(NoteEvent other) {
		// Orders by Time only; Math.Sign gives -1, 0 or 1, so events at equal times compare as
		// equal.
		return Math.Sign(Time - other.Time);
	}

	/// <summary>
	/// Phase is not copied, so a clone starts with Phase 0.
	/// </summary>
	public object Clone() {
		return new NoteEvent(Time, Frequency, Duration, Bin, Frame, Amplitude, Gain, Order,
			Status, Channel, Tag);
	}
}

struct StreamFormat {
	public int GetCount() {
		return Count;
	}
	public int Count;

	public float Rate;
	public float GetRate() {
		return Rate;
	}
}
