/*
 * Exception for an invalid work step that carries an int Flags and an Abbruchbedingung of Hinweis
 * (1) or Abbruch (2); the constructor copies the message into ExceptionText.
 */
using System;

namespace PPS.Planung.Arbeitsgänge
{
	public class ArbeitsgangNotValidException : Exception
	{
		public enum AGExceptionMöglichkeit
		{
			Hinweis = 1,
			Abbruch = 2,
		}

		public int Flags;
		public AGExceptionMöglichkeit Abbruchbedingung;

		public ArbeitsgangNotValidException(string exText) : base(exText)
		{
			ExceptionText = exText;
		}

		public string ExceptionText
		{
			get { return exText; }
			set { exText = value; }
		}

		private string exText = "";
	}
}
