using System;

namespace zenteNix.Models
{
    /// <summary>
    /// A plain holder for one location fix; it has no database attributes and does no checking of
    /// ranges.
    /// </summary>
    public class Position
    {
        ///<sumary>
        ///Timestamp
        ///</sumary>
        public DateTimeOffset Timestamp { get; set; }

        ///<sumary>
        ///DateTime
        ///</sumary>
        public DateTime DateTime { get; set; }
        
        ///<sumary>
        ///Latitude
        ///</sumary>
        public double Latitude { get; set; }

        ///<sumary>
        ///Longitude
        ///</sumary>
        public double Longitude { get; set; }

        ///<sumary>
        ///Altitude
        ///</sumary>
        public double Altitude { get; set; }

        ///<sumary>
        ///Accuracy
        ///</sumary>
        public double Accuracy { get; set; }

        ///<sumary>
        ///AltitudeAccuracy
        ///</sumary>
        public double AltitudeAccuracy { get; set; }

        ///<sumary>
        ///Heading
        ///</sumary>
        public double Heading { get; set; }

        ///<sumary>
        ///Speed
        ///</sumary>
        public double Speed { get; set; }
    }
}
