/*
 * An image of a series of a patient's study, and the measurements collected for the study.
 */
using System.Collections.Generic;

namespace DICOMViewerDAL
{
    public class ImageFile
    {
        public string FilePath;
        public string SOPInstanceUID;
        public string SOPClassUID;
        public string SeriesUID;
        public SeriesInfo ParentInfo;
    }

    public class SeriesInfo
    {
        public Study StudyInfo;

        public SeriesInfo GetMyInfo()
        {
            return this;
        }
    }

    public class Study
    {
        public PatientInfo PatientInfo = new PatientInfo();
        public string StudyInstanceUID;
        public List<Measurement> Measurements = new List<Measurement>();
    }

    public class PatientInfo
    {
        public string PatientID;
    }
}
