namespace Assets.Scripts.Test.HTTP
{
    namespace AuthAPI
    {

    }
    namespace HTTP
    {

    }
    namespace PayAPI
    {

    }
    namespace QueryInfoAPI
    {

    }
    namespace UserAPI
    {

    }
}
