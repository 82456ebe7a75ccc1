/*
 * Contract for any type exposing a readable and writable TimeSpan Duration.
 */
using System;

namespace App.Metadata;

internal interface IHasDuration
{
	TimeSpan Duration
	{
		get;
		set;
	}
}
