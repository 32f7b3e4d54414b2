/*
 * Adds one Inspector flag, IsPellaRaSurvey, to the PCMacConfig fields.
 */
using UnityEngine;

public class PellaRaSurveyConfig : PCMacConfig
{
    public bool IsPellaRaSurvey;
}
