/*
 * Maps an accuracy reading to a coverage value: at or below the threshold gives highValue,
 * otherwise lowValue.
 */
using Priralin.Core.Models;
using Priralin.Gps;

namespace Priralin.Core.Utils
{
	public static class MapsUtil
	{
		public static GpsCoverage GetAccuracyType(double accuracy, double threshold, GpsCoverage lowValue, GpsCoverage highValue)
		{
			return accuracy <= threshold ? highValue : lowValue;
		}


    }
}
