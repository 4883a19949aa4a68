# Stands in for the flask_cors package (moto[server] extra, not installed here): moto_server only wraps its app with CORS.
def CORS(app, *args, **kwargs):
    return app
