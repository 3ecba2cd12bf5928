using Priralin.Core.Models;
using Priralin.Gps;

namespace Priralin.Core.Utils
{
	public static class MapsUtil
	{
		public static GpsCoverage GetAccuracyType(double accuracy, double divider, GpsCoverage lowValue, GpsCoverage highValue)
		{
			return accuracy <= divider ? highValue : lowValue;
		}


    }
}
