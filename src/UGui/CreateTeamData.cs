namespace UGui
{
    /// <summary>
    /// What the create-team panel collects: the team name, the gender (0 female, 1 male) and the
    /// picture code (-2 none picked, -1 the social network picture, 0 and above a PlayerPicture
    /// id). A struct: the panel fills its copy field by field.
    /// </summary>
    public struct CreateTeamData
    {
        public string TeamName;
        public int Gender;
        public int IconCode;
    }
}
