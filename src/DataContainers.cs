/*
 * Keeps each value as plain display text beside an XOR-encoded copy of that text plus a random
 * salt, and records tampering in the static FindShark. Every write stores the text, appends the
 * salt, advances the one-byte key by 13 and re-encodes. Every read checks that the plain copies
 * still agree; if they don't, it decodes the hidden bytes, raises FindShark when those differ from
 * the stored secret, and restores the display. Typed subclasses convert through this text and add
 * implicit conversions.
 */
using System;
using System.Text;

public class DataContainer
{
    /// <summary>
    /// Shared by every container and only ever set to true here; nothing shown clears it.
    /// </summary>
    public static bool FindShark;
	
    byte eckey;
	string secret = string.Empty;
	string display = string.Empty;
	byte[] hidden = new byte[0];
	string salt = string.Empty;
	int length;
	
	public DataContainer()
    {
		Random rand = new Random();
		eckey = (byte)rand.Next(0, 256);
		// Four printable characters from 32 to 125, since Random.Next excludes its upper bound.
		salt = Encoding.ASCII.GetString(new byte[]{
			(byte)rand.Next(32, 126),
			(byte)rand.Next(32, 126),
			(byte)rand.Next(32, 126),
			(byte)rand.Next(32, 126)
		});
		Value = "0";
	}

	public string Value {
		get {
			// Example: after setting "42" with salt "abcd", secret is "42abcd" and length is 2. If
			// display is changed to "99", StartsWith fails and the hidden bytes decode to
			// "42abcd". That matches secret, so no flag is raised, and "42" is returned.
			if (display.Length != length
				|| !secret.StartsWith(display)
				|| !secret.EndsWith(salt))
            {
				byte[] dec = new byte[hidden.Length];
				for (int i = 0; i < dec.Length; i++)
					dec[i] = (byte) (hidden[i] ^ eckey);
				string s = Encoding.ASCII.GetString(dec);
				FindShark |= !s.Equals(secret);
				secret = s;
				display = s.Substring(0, length);
			}
			return display;
		}
		set {
			display = value;
			secret = value + salt;
			byte[] dec = Encoding.ASCII.GetBytes(secret);
			// The key wraps past 255 and changes on every write, so the same value encodes to
			// different bytes each time.
			eckey = (byte)(eckey + 13);
			for (int i = 0; i < dec.Length; i++)
				dec[i] = (byte) (dec[i] ^ eckey);
			hidden = dec;
			length = value.Length;
		}
	}

	public override string ToString ()
	{
		return Value;
	}
	
	public int Int32 {
		get {
			return Int32.Parse(Value);
		}
	}
	
	public long Int64 {
		get {
			return Int64.Parse(Value);
		}
	}
	
	public float Float {
		get {
			return float.Parse(Value);
		}
	}
	
	public double Double {
		get {
			return double.Parse(Value);
		}
	}
	
	public void Salt(int len) {
		Random rand = new Random();
		byte[] charset = new byte[len];
		for (int i = 0; i < len; i++)
			charset[i] = (byte)rand.Next(32, 126);
		Salt(Encoding.ASCII.GetString(charset));
	}
	
	public void Salt(string s) {
		// Reads while secret still ends with the old salt, then writes back so secret and hidden
		// are rebuilt with the new salt.
		string v = Value;
		salt = s;
		Value = v;
	}
}

public class SecretString : DataContainer
{
	new public string Value {
		get {
			return base.Value;
		}
		set {
			base.Value = value;
		}
	}

	public SecretString () : this (string.Empty) {}
	public SecretString (string s) {
		Value = s;
	}
	
	public static implicit operator SecretString (string s) {
		return new SecretString(s);
	}
	
	public static implicit operator string (SecretString secret) {
		return secret.Value;
	}
}

public class SecretInt : DataContainer
{
   	new public int Value {
		get {
			return Int32;
		}
		set {
			base.Value = value.ToString();
		}
	}

	public SecretInt () : this (0) {}
	public SecretInt (int i) {
		Value = i;
	}
	
	public static implicit operator SecretInt (int i) {
		return new SecretInt(i);
	}
	
	public static implicit operator int (SecretInt secret) {
		return secret.Value;
	}
	
	/// <summary>
	/// Changes this instance in place and returns it. With postfix x++ the saved and new references
	/// are the same object, so both read the incremented value.
	/// </summary>
	public static SecretInt operator ++ (SecretInt secret) {
		secret.Value ++;
		return secret;
	}
	
	public static SecretInt operator --(SecretInt secret) {
		secret.Value --;
		return secret;
	}
}

public class SecretLong : DataContainer
{
	new public long Value {
		get {
			return Int64;
		}
		set {
			base.Value = value.ToString();
		}
	}
	
	public SecretLong () : this (0L) {}
	public SecretLong (long l) {
		Value = l;
	}
	
	public static implicit operator SecretLong (long l) {
		return new SecretLong(l);
	}
	
	public static implicit operator long (SecretLong secret) {
		return secret.Value;
	}
	
	public static SecretLong operator ++ (SecretLong secret) {
		secret.Value ++;
		return secret;
	}
	
	public static SecretLong operator -- (SecretLong secret) {
		secret.Value --;
		return secret;
	}
}

public class SecretFloat : DataContainer
{
	new public float Value {
		get {
			return Float;
		}
		set {
			// Both this ToString and the Float parse use the current culture, so the same culture
			// must be active when writing and reading.
			base.Value = value.ToString("R");
		}
	}

	public SecretFloat () : this (0f) {}
	public SecretFloat (float f) {
		Value = f;
	}
	
	public static implicit operator SecretFloat (float f) {
		return new SecretFloat(f);
	}
	
	public static implicit operator float (SecretFloat secret) {
		return secret.Value;
	}
}

public class SecretDouble : DataContainer
{
	new public double Value {
		get {
			return Double;
		}
		set {
			base.Value = value.ToString("G17");
		}
	}

	public SecretDouble () : this (0d) {}
	public SecretDouble (double d) {
		Value = d;
	}
	
	public static implicit operator SecretDouble (double d) {
		return new SecretDouble(d);
	}
	
	public static implicit operator double (SecretDouble secret) {
		return secret.Value;
	}
}
