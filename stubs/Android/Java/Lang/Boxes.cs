// Stand-in for Java.Lang.Integer, Long, Boolean and Double (Mono.Android): boxed Java values.
namespace Java.Lang
{
	public sealed class Integer : Object
	{
		public Integer(int value)
		{
			Value = value;
		}

		public int Value { get; }

		public int IntValue()
		{
			return Value;
		}

		public override string ToString()
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			return obj is Integer other && other.Value == Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}

	public sealed class Long : Object
	{
		public Long(long value)
		{
			Value = value;
		}

		public long Value { get; }

		public override string ToString()
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			return obj is Long other && other.Value == Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}

	public sealed class Boolean : Object
	{
		public Boolean(bool value)
		{
			Value = value;
		}

		public bool Value { get; }

		public override string ToString()
		{
			return Value ? "true" : "false";
		}

		public override bool Equals(object obj)
		{
			return obj is Boolean other && other.Value == Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}

	public sealed class Double : Object
	{
		public Double(double value)
		{
			Value = value;
		}

		public double Value { get; }

		public override string ToString()
		{
			// Invariant .NET formatting turns 1.0 into "1" here, where Java's Double.toString
			// gives "1.0".
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public override bool Equals(object obj)
		{
			// double.Equals treats 0.0 and -0.0 as equal, while Java's Double.equals does not.
			return obj is Double other && other.Value.Equals(Value);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
