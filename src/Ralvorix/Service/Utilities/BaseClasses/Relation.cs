/*
 * Value type for a link from an asset to the asset RelatedAssetId, with a type and a direction.
 * Equals, the == and != operators, and GetHashCode use only the id, the type and the direction.
 * Comment is ignored, so two relations that differ only in comment compare equal and hash alike.
 */
using System.Web.Script.Serialization;

namespace Ralvorix.Service.Utilities.BaseClasses
{
	public struct Relation
	{
        public int RelatedAssetId { get; set; }

        public RelationType Type { get; set; }

        public RelationDirection Direction { get; set; }

        public string Comment { get; set; }

        public enum RelationType : int
	    {
	        ConnectedTo = 3
	    }

		public enum RelationDirection : int
		{
			ThisIsChild,
			ThisIsParent,
			Symmetrical
		}

		public override bool Equals(object obj)
		{
			if (obj is Relation)
			{
				var r = (Relation)obj;
				return this == r;
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			var hash = 23;
			hash = hash * 31 + (int)Type;
			hash = hash * 31 + (int)Direction;
			hash = hash * 31 + RelatedAssetId;
			return hash;
		}

		public static bool operator ==(Relation x, Relation y)
		{
			return x.RelatedAssetId == y.RelatedAssetId &&
				   x.Type == y.Type &&
				   x.Direction == y.Direction;
		}

		public static bool operator !=(Relation x, Relation y)
		{
			return !(x == y);
		}
	}
}
