/*
 * Three ApplicationException types that take their message text from AppResources, so a catch-all
 * handler can show ex.Message directly.
 */
using System;

public sealed class FailureException : ApplicationException {
	/// <summary>
	/// Initializes a new <c>FailureException</c> instance.
	/// </summary>
	public FailureException() : base(AppResources.FailureMessage()) {
	}
}

public sealed class EmptyAudioException : ApplicationException {
	public EmptyAudioException() : base(AppResources.EmptyAudioMessage()) {
	}
}

public sealed class ToolFailedException : ApplicationException {
	public ToolFailedException() : base(AppResources.ToolFailedMessage()) {
	}
}
