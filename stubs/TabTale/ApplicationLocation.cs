// Stand-in for the publisher SDK's named app locations (TabTale.ApplicationLocation), where ads and popups may show.
namespace TabTale
{
    /// <summary>A location name. Two locations with the same name are equal.</summary>
    public sealed class ApplicationLocation
    {
        public static readonly ApplicationLocation AppLoaded = new ApplicationLocation("appLoaded");

        public string name { get; }

        public ApplicationLocation(string name)
        {
            this.name = name ?? "";
        }

        public static ApplicationLocation NameToEvent(string name)
        {
            return new ApplicationLocation(name);
        }

        public override bool Equals(object obj)
        {
            return obj is ApplicationLocation other && other.name == name;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public static bool operator ==(ApplicationLocation a, ApplicationLocation b)
        {
            return a is null ? b is null : a.Equals(b);
        }

        public static bool operator !=(ApplicationLocation a, ApplicationLocation b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
