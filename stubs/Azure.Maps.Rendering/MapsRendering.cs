// Stand-in for Azure.Maps.Rendering (not served by any registry): the Azure Maps static-image service is a cloud
// service that cannot be had here. The request types keep what the caller sets; the client refuses every call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core.GeoJson;

namespace Azure.Maps.Rendering
{
    public class MapsRenderingClient
    {
        private readonly AzureKeyCredential _credential;

        public MapsRenderingClient(AzureKeyCredential credential)
        {
            _credential = credential ?? throw new ArgumentNullException(nameof(credential));
        }

        public virtual Task<Response<Stream>> GetMapStaticImageAsync(GetMapStaticImageOptions options, CancellationToken cancellationToken = default)
        {
            throw new RequestFailedException("Azure Maps is not reachable from this installation (stand-in client).");
        }
    }

    public class PushpinPosition
    {
        public PushpinPosition(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        public double Longitude { get; }
        public double Latitude { get; }
    }

    public class ImagePushpinStyle
    {
        public ImagePushpinStyle(IList<PushpinPosition> pushpinPositions)
        {
            PushpinPositions = pushpinPositions;
        }

        public IList<PushpinPosition> PushpinPositions { get; }
        public Color? PushpinColor { get; set; }
    }

    public class GetMapStaticImageOptions
    {
        public GetMapStaticImageOptions(GeoPosition centerCoordinate, int width, int height, IList<ImagePushpinStyle> pushpinStyles)
        {
            CenterCoordinate = centerCoordinate;
            Width = width;
            Height = height;
            ImagePushpinStyles = pushpinStyles;
        }

        public GeoPosition CenterCoordinate { get; }
        public int Width { get; }
        public int Height { get; }
        public IList<ImagePushpinStyle> ImagePushpinStyles { get; }
        public RenderingLanguage? Language { get; set; }
    }

    public readonly struct RenderingLanguage : IEquatable<RenderingLanguage>
    {
        private readonly string _value;

        public RenderingLanguage(string value) => _value = value;

        public static RenderingLanguage EnglishUsa { get; } = new RenderingLanguage("en-US");

        public bool Equals(RenderingLanguage other) => string.Equals(_value, other._value, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is RenderingLanguage other && Equals(other);
        public override int GetHashCode() => _value?.ToLowerInvariant().GetHashCode() ?? 0;
        public override string ToString() => _value;
    }
}
