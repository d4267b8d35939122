/*
 * Groups the costing contracts: a costing with its string-indexed quantity-tier collection and an
 * ArrayList of bases, and a calculator whose optional run takes a tier, a costing and a matrix,
 * collects errors in a StringBuilder and returns a bool, plus a cost value.
 */
using System.Collections;

namespace WindowsControlLibrary.Interfaces
{
	public interface IKalkulation
	{
		IKalkulationCollection IKalkulationCollection { get; }
		ArrayList KalkulationsGrundlagen { get; }
	}

	public interface IKalkulationCollection
	{
		IKalkMengenStaffel this[string Index] { get; }
		int Count { get; }
	}

	public interface IKalkulator
	{
		bool KalkulierenOptional(IKalkMengenStaffel KMS, IKalkulation Kalkulation, bool InitEKPs, IKalkulationMatrix KM, System.Text.StringBuilder Error_messages, bool NurKosten);
	}

	public interface IKalkMengenStaffel
	{
		WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit MengeAb { get; set; }
	}

	public interface IKalkAGGrundlagen
	{
		decimal Kosten { get; set; }
	}
}
