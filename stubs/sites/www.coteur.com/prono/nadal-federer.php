<html><body><h1>Pronostic</h1><div id="review"><p>Nadal gagne ses matchs sur terre battue en deux sets.</p></div></body></html>
