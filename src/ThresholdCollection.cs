namespace CyveDex.Controls
{
	/// <summary>
	/// The thresholds of a scale, kept in ascending Value order as the fill reads them.
	/// </summary>
	public class ThresholdCollection : SubObjectCollection
	{
		public Threshold this[int Index]
		{
			get {return((Threshold)List[Index]);}
			set {List[Index] = value;}
		}

		/// <summary>
		/// Inserts the threshold after those with a lower or equal value.
		/// </summary>
		public int Add(Threshold threshold)
		{
			int index = 0;
			while(index<Count && this[index].Value<=threshold.Value) index++;
			List.Insert(index, threshold);
			return(index);
		}
	}
}
