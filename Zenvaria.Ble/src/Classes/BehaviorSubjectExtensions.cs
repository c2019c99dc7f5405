/*
 * Publishes a BehaviorSubject's current integer with extra mask bits set.
 */
using System.Reactive.Subjects;

namespace Zenvaria.Ble.Classes
{
	static class BehaviorSubjectExtensions
	{
		public static void OnNextUpdateMask(this BehaviorSubject<int> behaviorSubject, int maskValue)
		{
			// Bits are only added, e.g. 5 | 2 publishes 7.
			behaviorSubject.OnNext(behaviorSubject.Value | maskValue);
		}
	}
}
