// Stand-in for Java.Security.Cert.CertificateFactory, Certificate and X509Certificate (Mono.Android): X.509 certificates read with .NET.
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Java.Security.Cert
{
	public class CertificateFactory : Java.Lang.Object
	{
		CertificateFactory(string type)
		{
			Type = type;
		}

		public string Type { get; }

		public static CertificateFactory GetInstance(string type)
		{
			if (type != "X509" && type != "X.509")
				throw new CertificateException(type + " not found");
			return new CertificateFactory(type);
		}

		public Certificate GenerateCertificate(Stream inStream)
		{
			using (var memory = new MemoryStream())
			{
				// Takes the whole rest of the stream as one certificate, where Java's factory
				// reads only the next one.
				inStream.CopyTo(memory);
				return new X509Certificate(X509CertificateLoader.LoadCertificate(memory.ToArray()));
			}
		}
	}

	public abstract class Certificate : Java.Lang.Object
	{
		public abstract byte[] GetEncoded();
	}

	public class X509Certificate : Certificate
	{
		readonly X509Certificate2 certificate;

		internal X509Certificate(X509Certificate2 certificate)
		{
			this.certificate = certificate;
		}

		public override byte[] GetEncoded()
		{
			return certificate.RawData;
		}
	}

	public class CertificateException : Java.Lang.Exception
	{
		public CertificateException(string message) : base(message)
		{
		}
	}
}
